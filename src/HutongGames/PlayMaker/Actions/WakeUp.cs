/*
 * A PlayMaker action that wakes one Rigidbody once and then finishes. The target is either the FSM
 * owner or the chosen GameObject.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Forces a Game Object's Rigid Body to wake up.")]
	public class WakeUp : ComponentAction<Rigidbody>
	{
		[RequiredField]
		[CheckForComponent(typeof(Rigidbody))]
		public FsmOwnerDefault gameObject;

		public override void Reset()
		{
			gameObject = null;
		}

		public override void OnEnter()
		{
			DoWakeUp();

			Finish();
		}

		private void DoWakeUp()
		{
			var go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;
			
			// UpdateCache refreshes the cached rigidbody for go, and the wake is skipped when it
			// returns false.
			if (UpdateCache(go))
			{
				rigidbody.WakeUp();
			}
		}
	}
}

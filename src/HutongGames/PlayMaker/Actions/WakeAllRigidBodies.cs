/*
 * A PlayMaker physics action that wakes every Rigidbody in the scene. On entering the state it
 * wakes them once. It then finishes, or, when everyFrame is set, repeats the wake on each update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {

	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Rigid bodies start sleeping when they come to rest. "+
		"This action wakes up all rigid bodies in the scene. " +
		"E.g., if you Set Gravity and want objects at rest to respond.")]
	public class WakeAllRigidBodies : FsmStateAction
	{
		public bool everyFrame;
		
		private Rigidbody[] bodies;

		public override void Reset()
		{
			everyFrame = false;
		}

		public override void OnEnter()
		{
			bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
			DoWakeAll();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoWakeAll();
		}

		void DoWakeAll()
		{
			// The scene is searched again on each call, so bodies added after the state began are
			// also woken.
			bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];

			if (bodies!=null)
			{
				foreach(Rigidbody body in bodies)
				{
					body.WakeUp();
				}
			}
		}
	}
}

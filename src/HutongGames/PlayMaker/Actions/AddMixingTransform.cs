/*
 * Adds a mixing transform to a named clip on a GameObject's Animation component, so the clip
 * drives only the transform found at a path below that object and, optionally, that transform's
 * children. The action does its work once on entry and then finishes. It does nothing when the
 * component, the clip or the path is missing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Animation)]
	[Tooltip("Play an animation on a subset of the hierarchy. E.g., A waving animation on the upper body.")]
	public class AddMixingTransform : BaseAnimationAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animation))]
		[Tooltip("The GameObject playing the animation.")]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[Tooltip("The name of the animation to mix. NOTE: The animation should already be added to the Animation Component on the GameObject.")]
		public FsmString animationName;
		
		[RequiredField]
		[Tooltip("The mixing transform. E.g., root/upper_body/left_shoulder")]
		public FsmString transform;

		[Tooltip("If recursive is true all children of the mix transform will also be animated.")]
		public FsmBool recursive;
		
		public override void Reset()
		{
			gameObject = null;
			animationName = string.Empty;
			transform = string.Empty;
			// By default the mix transform's children are included as well.
			recursive = true;
		}
		
		public override void OnEnter()
		{
			DoAddMixingTransform();
			
			Finish();
		}
		
		private void DoAddMixingTransform()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The action stops quietly when UpdateCache reports that there is no usable target.
			if (!UpdateCache(go)) {
				return;
			}
			
			// A clip that has not been added to the component gives null, and the action then
			// stops.
			var anim = animation[animationName.Value];
			if (anim == null) {
				return;
			}
			
			var mix = go.transform.Find(transform.Value);
			// A path that names no child adds nothing.
			if (mix == null) {
				return;
			}
			anim.AddMixingTransform(mix, recursive.Value);
		}
	}
}

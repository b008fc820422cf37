// Stand-in for PlayMaker's action API (HutongGames asset, not rebuilt): FsmStateAction, ComponentAction<T>, BaseAnimationAction, the Fsm variables and the action attributes the three actions in src/ use.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker {
	public abstract class FsmStateAction {
		public Fsm Fsm { get; set; }
		public GameObject Owner { get; set; }
		public bool Finished { get; set; }
		public virtual void Reset() {}
		public virtual void OnEnter() {}
		public virtual void OnUpdate() {}
		public void Finish() { Finished = true; }
	}

	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	public class FsmOwnerDefault {
		public OwnerDefaultOption OwnerOption { get; set; }
		public FsmGameObject GameObject { get; set; } = new FsmGameObject();
	}

	public class FsmGameObject {
		public GameObject Value { get; set; }
	}

	public class FsmString {
		public string Value { get; set; }
		public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
	}

	public class FsmBool {
		public bool Value { get; set; }
		public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
	}

	public enum ActionCategory { Animation, Physics }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute {
		/// <summary>
		/// This stub drops the category, while PlayMaker's attribute keeps it for its editor to
		/// read.
		/// </summary>
		public ActionCategoryAttribute(ActionCategory category) {}
	}

	public sealed class TooltipAttribute : Attribute {
		public TooltipAttribute(string text) {}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute {
		public CheckForComponentAttribute(Type type) {}
	}
}

namespace HutongGames.PlayMaker.Actions {
	public abstract class ComponentAction<T> : FsmStateAction where T : Component {
		protected GameObject cachedGameObject;
		protected T cachedComponent;
		protected Rigidbody rigidbody { get { return cachedComponent as Rigidbody; } }
		protected Animation animation { get { return cachedComponent as Animation; } }

		protected bool UpdateCache(GameObject go) {
			if (go == null) return false;
			if (cachedComponent == null || cachedGameObject != go) {
				cachedComponent = go.GetComponent<T>();
				cachedGameObject = go;
				if (cachedComponent == null) Debug.LogWarning("Missing component: " + typeof(T).FullName + " on: " + go.name);
			}
			return cachedComponent != null;
		}
	}

	public abstract class BaseAnimationAction : ComponentAction<Animation> {}
}

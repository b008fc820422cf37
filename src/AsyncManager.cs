using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The persistent coroutine host of the init scene: coroutines and delayed actions run on it, so
/// they outlive the object that asked for them.
/// </summary>
public class AsyncManager : Singleton<AsyncManager>
{
	public static void AddCoroutine(IEnumerator routine) {
		Instance.StartCoroutine(routine);
	}

	public static void AddDelayedAction(float sec, UnityAction action) {
		AddCoroutine(Delayed(sec, action));
	}

	static IEnumerator Delayed(float sec, UnityAction action) {
		yield return new WaitForSeconds(sec);
		if (action != null) {
			action();
		}
	}

	/// <summary>
	/// Runs the callback when there is one.
	/// </summary>
	public static void RunReturn(UnityAction OnEnd) {
		if (OnEnd != null) {
			OnEnd();
		}
	}

	public static void RunBoolReturn(UnityAction<bool> OnEnd, bool value) {
		if (OnEnd != null) {
			OnEnd(value);
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI objects made from prefabs. Pooled objects (AddLoadedUI) go back to a pool on Despawn, inactive
/// under the pool's holder, and are reused for the same prefab; unpooled ones (AddUnpooledUI) are
/// plain copies.
/// </summary>
public static class GOHelper
{
	static readonly Dictionary<GameObject, Stack<GameObject>> Pools = new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
	static readonly Dictionary<GameObject, GameObject> PrefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
	static readonly HashSet<GameObject> InPool = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
	static Transform holder;

	static Transform Holder {
		get {
			if (holder == null) {
				holder = new GameObject("GOHelperPool").transform;
				holder.gameObject.SetActive(false);
			}
			return holder;
		}
	}

	/// <summary>
	/// A pooled copy of the prefab, active under the parent.
	/// </summary>
	public static GameObject AddLoadedUI(GameObject prefab, Transform parent) {
		GameObject go = null;
		Stack<GameObject> pool;
		if (Pools.TryGetValue(prefab, out pool)) {
			while (go == null && pool.Count > 0) {
				go = pool.Pop();
				InPool.Remove(go);
			}
		}
		if (go == null) {
			go = Object.Instantiate(prefab);
			PrefabOf[go] = prefab;
		}
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// An unpooled copy of the prefab, active under the parent.
	/// </summary>
	public static GameObject AddUnpooledUI(this GameObject prefab, Transform parent) {
		GameObject go = Object.Instantiate(prefab);
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Returns a pooled object to its pool; an object that no pool made is only deactivated.
	/// </summary>
	public static void Despawn(GameObject go) {
		if (go == null || InPool.Contains(go)) {
			return;
		}
		GameObject prefab;
		if (!PrefabOf.TryGetValue(go, out prefab)) {
			go.SetActive(false);
			return;
		}
		go.SetActive(false);
		go.transform.SetParent(Holder, false);
		Stack<GameObject> pool;
		if (!Pools.TryGetValue(prefab, out pool)) {
			pool = Pools[prefab] = new Stack<GameObject>();
		}
		pool.Push(go);
		InPool.Add(go);
	}

	public static void DespawnAllTransforms(Transform[] targets) {
		foreach (var t in targets) {
			if (t != null) {
				Despawn(t.gameObject);
			}
		}
	}

	public static void DespawnAllChildren(this Transform parent) {
		var children = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++) {
			children.Add(parent.GetChild(i));
		}
		DespawnAllTransforms(children.ToArray());
	}

	public static void RemoveAllChildren(GameObject parent) {
		for (int i = parent.transform.childCount - 1; i >= 0; i--) {
			Object.Destroy(parent.transform.GetChild(i).gameObject);
		}
	}
}

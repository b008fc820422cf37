// Stand-in for LINQ to GameObject (Unity.Linq asset, not rebuilt): Children() of a GameObject and ForEach over them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq {
	public static class GameObjectExtensions {
		public static IEnumerable<GameObject> Children(this GameObject origin) {
			var list = new List<GameObject>();
			foreach (Transform child in origin.transform) list.Add(child.gameObject);
			return list;
		}

		public static void ForEach(this IEnumerable<GameObject> source, Action<GameObject> action) {
			foreach (GameObject item in source) action(item);
		}
	}
}

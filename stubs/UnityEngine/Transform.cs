// Stand-in for UnityEngine's Transform and RectTransform (engine, not rebuilt): parent and ordered children, local and world
// position/rotation/scale, Find by path, sibling order; enumerating a Transform yields its child Transforms.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Enumerating walks a copy of the child list, so a child reparented or removed during a
		/// foreach is still visited here; Unity's enumerator reads the live children by index and
		/// can skip such a child.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays) {
			if ((object)p == m_Parent) return;
			Vector3 pos = position; Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			if (m_Parent != null) m_Parent.children.Remove(this); else Engine.roots.Remove(go);
			m_Parent = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(go);
			if (worldPositionStays) { position = pos; rotation = rot; }
			bool now = go.activeInHierarchy;
			if (was && !now) Engine.Deactivate(go);
			else if (!was && now) Engine.Activate(go);
		}

		/// <summary>
		/// Unlike Unity's public lossyScale, this one is private and multiplies the scales per axis
		/// without regard to rotation, so with a rotated parent and a non-uniform scale, position
		/// can differ from what Unity gives.
		/// </summary>
		Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }
		public Vector3 position {
			get { return m_Parent == null ? localPosition : m_Parent.position + m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, localPosition); }
			set {
				if (m_Parent == null) { localPosition = value; return; }
				Vector3 s = m_Parent.lossyScale, v = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
				localPosition = new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
			}
		}
		public Quaternion rotation {
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

		public Transform Find(string n) {
			Transform t = this;
			foreach (var part in n.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void SetAsFirstSibling() {
			if (m_Parent != null) { m_Parent.children.Remove(this); m_Parent.children.Insert(0, this); }
			else { Engine.roots.Remove(go); Engine.roots.Insert(0, go); }
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}

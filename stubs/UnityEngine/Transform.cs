// Stand-in for UnityEngine: Transform and RectTransform (hierarchy, sibling order, local and world transforms).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => children.Count;

		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition) + _parent.position;
			set => localPosition = _parent == null ? value : Vector3.Scale(Inverse(_parent.lossyScale), Quaternion.Inverse(_parent.rotation) * (value - _parent.position));
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var pos = position;
			var rot = rotation;
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
		}

		/// <summary>A descendant by path ("A/B"), inactive ones included; null when absent.</summary>
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.Find(x => x.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A root always reports 0 here; in Unity a root's index is its place among the scene's
		/// root objects.
		/// </summary>
		public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			// A root is left where it is; Unity reorders it among the scene's roots.
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
		}

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal virtual void CopyFrom(Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}

		/// <summary>Takes the place of another transform on the same object (a RectTransform added later).</summary>
		internal void Replace(Transform t)
		{
			CopyFrom(t);
			foreach (var c in t.children.ToArray()) c.SetParent(this, false);
			if (t._parent == null) return;
			_parent = t._parent;
			_parent.children[_parent.children.IndexOf(t)] = this;
		}
	}

	/// <summary>UI transform: anchored at the parent's centre, so the anchored position is the local one.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r) sizeDelta = r.sizeDelta;
		}
	}
}

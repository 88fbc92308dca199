// Stand-in for the Unity engine (UnityEngine): Transform, the position/rotation/scale of a GameObject and
// its place in the tree. World values are composed through the parent chain (parent TRS * local TRS).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds only local position, rotation and scale; every world value is recomputed by walking up
	/// parentInternal on each read, and the order of the children list is the sibling order.
	/// </summary>
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		public bool hasChanged { get; set; }
		public Vector3 localPosition { get => localPos; set { localPos = value; hasChanged = true; } }
		public Quaternion localRotation { get => localRot; set { localRot = value; hasChanged = true; } }
		public Vector3 localScale { get => localScl; set { localScl = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentInternal == null ? localPos : parentInternal.TransformPoint(localPos);
			set => localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentInternal == null ? localRot : parentInternal.rotation * localRot;
			set => localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentInternal == null ? localScl : Vector3.Scale(parentInternal.lossyScale, localScl);

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;
		static Vector3 DivScale(Vector3 v, Vector3 s) => new Vector3(SafeDiv(v.x, s.x), SafeDiv(v.y, s.y), SafeDiv(v.z, s.z));

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentInternal == null ? v : parentInternal.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			return DivScale(Quaternion.Inverse(localRot) * (p - localPos), localScl);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v)
		{
			var r = localRot * Vector3.Scale(localScl, v);
			return parentInternal == null ? r : parentInternal.TransformVector(r);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			if (parentInternal != null) v = parentInternal.InverseTransformVector(v);
			return DivScale(Quaternion.Inverse(localRot) * v, localScl);
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.rotation = rotation; this.position = position; }
		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRot * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			var q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Hierarchy
		public Transform parent { get => parentInternal; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsChildOf(this))) { Debug.LogError("SetParent: cannot parent a transform under itself"); return; }
			if (ReferenceEquals(p, parentInternal)) return;
			Vector3 wp = default, ws = default; Quaternion wr = default;
			if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
			parentInternal?.children.Remove(this);
			parentInternal = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				rotation = wr;
				localScale = p == null ? ws : DivScale(ws, p.lossyScale);
				position = wp;
			}
			EngineHost.hierarchyVersion++;
			EngineHost.Reparented(gameObjectInternal);
		}
		public Transform root { get { var t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (var c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);
		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentInternal) if (t == p) return true;
			return false;
		}
		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
		public int GetSiblingIndex() => parentInternal != null ? parentInternal.children.IndexOf(this) : Math.Max(0, EngineHost.RootIndex(this));
		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is, whereas Unity's SetSiblingIndex also reorders
			// root objects within their scene; SetAsFirstSibling and SetAsLastSibling carry the
			// same difference.
			if (parentInternal == null) return;
			var list = parentInternal.children;
			list.Remove(this);
			list.Insert(Math.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		/// <summary>
		/// Enumerates a copy of the children taken when the loop starts, so reparenting children
		/// inside a foreach still visits every original child; Unity's enumerator reads childCount
		/// and GetChild as it goes and can skip children in that case.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal void CopyLocalFrom(Transform src) { localPos = src.localPos; localRot = src.localRot; localScl = src.localScl; }
	}
}

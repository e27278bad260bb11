// Stand-in for UnityEngine.Transform: the hierarchy of GameObjects with their position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each transform keeps its parent and an ordered child list, and derives its world position,
	/// rotation and scale from the parent chain on every read. SetParent refuses to move a
	/// transform under its own descendant and logs an error, and it reports activity changes around
	/// the move. When worldPositionStays is true, world values are kept by dividing by the parent's
	/// lossy scale, and an axis where that scale is 0 gets 0. SetSiblingIndex does nothing on a
	/// root in this stub, whereas Unity also orders root objects within the scene.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent)
				return;
			if (p != null && p.IsChildOf(this))
			{
				Engine.LogError("SetParent: a transform cannot become a child of its own child");
				return;
			}
			var before = Engine.CollectActivity(gameObject);
			SetParentNoNotify(p, worldPositionStays);
			Engine.ApplyActivityChange(gameObject, before);
		}

		internal void SetParentNoNotify(Transform p, bool worldPositionStays)
		{
			var worldPosition = position;
			var worldRotation = rotation;
			var worldScale = lossyScale;
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null)
				p.m_Children.Add(this);
			if (!worldPositionStays)
				return;
			position = worldPosition;
			rotation = worldRotation;
			if (p != null)
			{
				var s = p.lossyScale;
				m_LocalScale = new Vector3(s.x == 0f ? 0f : worldScale.x / s.x, s.y == 0f ? 0f : worldScale.y / s.y, s.z == 0f ? 0f : worldScale.z / s.z);
			}
			else
				m_LocalScale = worldScale;
		}

		internal void DetachFromParent()
		{
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		internal void CopyLocal(Transform source)
		{
			m_LocalPosition = source.m_LocalPosition;
			m_LocalRotation = source.m_LocalRotation;
			m_LocalScale = source.m_LocalScale;
		}

		// ---- position, rotation, scale ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		internal Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		internal Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			return localToWorldMatrix.MultiplyPoint3x4(position);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			var dir = worldPosition - position;
			if (dir != Vector3.zero)
				rotation = Quaternion.LookRotation(dir, Vector3.up);
		}


		public Transform root
		{
			get
			{
				var t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			if (n == null)
				return null;
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				t = t.m_Children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.m_Parent)
				if (t == p)
					return true;
			return false;
		}

		public void DetachChildren()
		{
			foreach (var c in m_Children.ToArray())
				c.SetParent(null, true);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
				return;
			var list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var c in m_Children.ToArray())
				foreach (var d in c.SelfAndDescendants())
					yield return d;
		}
	}
}

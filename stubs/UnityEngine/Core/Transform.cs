// Stand-in for UnityEngine.Transform: the hierarchy of GameObjects with their position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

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
			KeepWorld(p, worldPositionStays);
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null)
				p.m_Children.Add(this);
		}

		internal void DetachFromParent()
		{
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		void KeepWorld(Transform p, bool worldPositionStays)
		{
		}

		internal void CopyLocal(Transform source)
		{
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

		public int GetSiblingIndex()
		{
			return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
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

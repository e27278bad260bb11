/*
 * Ordered, inspector-serializable list of 2D points with a loop flag, plus copy, reverse,
 * nearest-node and sub-range helpers. The copy constructor, ToList and SubPath build new lists,
 * while the indexer, Add, AddRange and Reverse change this path in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldeTia {
	[Serializable]
	/// <summary>
	/// 経路をあらわすクラス
	/// </summary>
	public class Path2D : IEnumerable<Vector2> {
		[SerializeField] private bool loop;
		[SerializeField] private List<Vector2> path = new List<Vector2>();
		
		public Path2D() {
			this.loop = false;
			this.path = new List<Vector2>();
		}
		
		public Path2D(Path2D other) {
			this.loop = other.loop;
			this.path = new List<Vector2>(other.path);
		}
		
		public Path2D(IEnumerable<Vector2> collection, bool loop) {
			this.loop = loop;
			// The list comes from the field initializer, so Clear only empties a fresh list.
			path.Clear();
			foreach (var p in collection) {
				this.path.Add(p);
			}
		}
		
		public Path2D(Vector2 start, Vector2 end) {
			this.loop = false;
			this.path.Clear();
			this.path.Add(start);
			this.path.Add(end);
		}
		
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return this.GetEnumerator();
		}
		
		public bool Loop {
			get { return loop; }
		}
		public Vector2 this[int index] {
			get { return path[index]; }
			set { path[index] = value; }
		}
		public int Count {
			get { return path.Count; }
		}
		
		/// <summary>
		/// 経路を構成するノードの情報を、新しい配列にコピーして取得します
		/// </summary>
		/// <returns>経路のノード</returns>
		public List<Vector2> ToList() {
			return new List<Vector2>(this.path);
		}
		public Vector2[] ToArray() {
			return this.path.ToArray();
		}
		
		public IEnumerator<Vector2> GetEnumerator() {
			for (int i = 0; i < path.Count; i++) {
				yield return path[i];
			}
		}
		
		public void Add(Vector2 point) {
			path.Add(point);
		}
		
		public void AddRange(IEnumerable<Vector2> points) {
			path.AddRange(points);
		}
		
		public void Reverse() {
			path.Reverse();
		}
		
		public int FindNearestIndex(Vector2 pos) {
			int minIndex = 0;
			// Needs at least one point, since index 0 is read first; ties keep the earlier index
			// because only a strictly smaller distance replaces it.
			float minDist = (path[minIndex]-pos).magnitude;
			for (int i = 1; i < path.Count; i++) {
				float dist = (path[i]-pos).magnitude;
				if (minDist > dist) {
					minIndex = i;
					minDist = dist;
				}
			}
			return minIndex;
		}
		
		public Vector2 FindNearestPoint(Vector2 pos) {
			int minIndex = FindNearestIndex(pos);
			return path[minIndex];
		}
		
		public Path2D SubPath(int start) {
			int end = path.Count-1; //final index
			return SubPath(start, end);
		}
		
		public Path2D SubPath(int start, int end) {
			// A negative end means the last index; both ends are inclusive and the result never
			// loops, so SubPath(1, -1) on five points keeps indexes 1 to 4.
			if (end < 0) {
				end = path.Count-1;
			}
			
			var ret = new List<Vector2>();
			for (int i = start; i <= end; i++) {
				ret.Add(path[i]);
			}
			return new Path2D(ret, false);
		}
	}
}

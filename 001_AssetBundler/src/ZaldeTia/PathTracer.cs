/*
 * Walks an index along a private copy of a Path2D and, when a base object is set, maps each point
 * through its transform into world space. Next advances, wrapping to 0 on looping paths and
 * holding at the last point otherwise.
 */
using ZaldeTia;
using System;
using UnityEngine;

namespace ZaldeTia {
	public class PathTracer {
		
		private int pathIndex;
		private GameObject baseObject;
		private bool enabled = true;
		private Path2D path = new Path2D();
		
		public bool IsEnabled {
			get { return enabled && PathCount>0; }
			set { enabled = value; }
		}
		
		public int PathCount { get { return path.Count; } }
		public int CurrentIndex { get { return pathIndex; } }
		
		public Vector2 Point {
			get {
				if (!IsEnabled) {
					// Only logs, then still reads the point at pathIndex.
					Debug.LogError("Error: PathTracer is disabled.");
				}
				return GetPoint(pathIndex);
			}
		}
		
		private Vector2 GetPoint(int index) {
			Vector2 ret = path[index];
			if(baseObject != null)	ret = baseObject.transform.TransformPoint(ret);
			return ret;
		}
		
		public void SetPath(GameObject baseObj, Path2D path) {
			this.path = new Path2D(path);
			this.baseObject = baseObj;
			Reset();
		}
		
		public void Next() {
			if (!IsEnabled) {
				return;
			}
			pathIndex++;
			if (pathIndex >= PathCount) {
				if (path.Loop) {
					Reset();
				} else {
					pathIndex = PathCount-1;
				}
			}
		}
		
		public bool IsEndPoint {
			get {
				if (!IsEnabled) {
					return true;
				}
				if (path.Loop) {
					return false;
				} else {
					return pathIndex >= PathCount-1;
				}
			}
		}
		
		public void Reverse() {
			if (PathCount <= 0) {
				return;
			}
			// pathIndex is kept, so with five points, index 1 now names the old index 3.
			path.Reverse();
		}
		
		public void Reset() {
			pathIndex = 0;
		}
		
		public void Clear() {}
	}
}

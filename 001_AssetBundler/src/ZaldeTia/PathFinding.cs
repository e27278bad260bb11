using UnityEngine;
using System.Collections.Generic;

namespace ZaldeTia {
	/// <summary>
	/// Types for a graph search where a node's score is its cost plus heuristic.
	/// </summary>
	public class PathFinding {

		public interface Location {
			Vector2 Position { get; }
			List<Location> GetJoinLocation(Location targetLoc);
			float CulculateHeuristic(Location targetLoc);
			bool Equals(Location loc);
		}
		
		public class Node {
			protected Location location;
			protected float cost;
			protected float heuristic;
			/// <summary>
			/// The previous node, so a finished route can be followed back to the start.
			/// </summary>
			protected Node link;
			
			public Node() {}
			
			public virtual void Set(Location location, float cost, float heuristic) {
				this.location = location;
				this.cost = cost;
				this.heuristic = heuristic;
			}
			
			public void SetLink(Node node) {
				this.link = node;
			}
			
			public Location Location { get { return location; } }
			public float Cost { get { return cost; } }
			public float Heuristic { get { return heuristic; } }
			public float Score { get { return Cost + Heuristic; } }
			public Node Link { get { return link; } }
			
			public virtual float CalculateJoinCost(Location joinLoc) {
				// Every step costs 1 by default, whatever joinLoc is; subclasses may override
				// this.
				return cost + 1;
			}
		}

		/// <summary>
		/// A* search from start to target; the route is the positions from start to target, or
		/// empty when target cannot be reached.
		/// </summary>
		public static Path2D SearchPath<TLocation, TNode>(TLocation start, TLocation target)
			where TLocation : Location
			where TNode : Node, new() {
			var open = new List<Node>();
			var closed = new List<Node>();
			var first = new TNode();
			first.Set(start, 0, start.CulculateHeuristic(target));
			open.Add(first);
			while (open.Count > 0) {
				var current = open[0];
				foreach (var node in open) {
					if (node.Score < current.Score) current = node;
				}
				if (current.Location.Equals(target)) {
					var path = new Path2D();
					for (var node = current; node != null; node = node.Link) {
						path.Add(node.Location.Position);
					}
					path.Reverse();
					return path;
				}
				open.Remove(current);
				closed.Add(current);
				foreach (var joinLoc in current.Location.GetJoinLocation(target)) {
					// A location is open or closed, not both; the open ones are few, and a closed neighbour was
					// closed lately, so the closed are searched from the last.
					var known = open.Find(n => n.Location.Equals(joinLoc));
					if (known == null && closed.FindLastIndex(n => n.Location.Equals(joinLoc)) >= 0) continue;
					float cost = current.CalculateJoinCost(joinLoc);
					if (known != null) {
						if (known.Cost <= cost) continue;
						open.Remove(known);
					}
					var next = new TNode();
					next.Set(joinLoc, cost, joinLoc.CulculateHeuristic(target));
					next.SetLink(current);
					open.Add(next);
				}
			}
			return new Path2D();
		}
	}
}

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
	}
}

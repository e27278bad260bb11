/*
 * Describes a typhoon path as two points built from the record's coordinate pairs, with a minimum
 * and a maximum radius.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Model
{
	public class MstTyphoonRoute
	{
		Data.MstTyphoonRoute data;

		public MstTyphoonRoute (Data.MstTyphoonRoute data)
		{
			this.data = data;
			var points = new List<Point> ();
			points.Add (new Model.MstTyphoonRoute.Point () { x = data.x1, y = data.y1 });
			points.Add(new Model.MstTyphoonRoute.Point() { x = data.x2, y = data.y2});
			// Built once, so Points always holds two entries in this order: (x1, y1), then (x2,
			// y2).
			Points = points.ToArray ();
		}

		public int MinRadius {
			get {
				return data.minRadius;
			}
		}

		public int MaxRadius {
			get {
				return data.maxRadius;
			}
		}

		public Point[] Points { get; private set; }

		public struct Point
		{
			public int x;
			public int y;
		}
	}
}

using UnityEngine;
using System;

namespace Tutorial
{
	[Serializable]
	public class FieldButler
	{
		public enum ButlerPostion
		{
			Left,
			Right
		}

		public string message;
		public ButlerPostion position;
		public Vector2 offset;
		
		/// <summary>
		/// With no target, or a FieldObject target (for which GetObject gives no object), the offset
		/// is used as an absolute position rather than relative to a field object.
		/// </summary>
		public Vector3 GetPosition(Target target)
		{
			if ( target.type == Target.Type.None || target.type == Target.Type.FieldObject ){
				return offset;
			}

			var go = target.GetObject();
			var fob = go.GetComponent<FieldObject>();
			var pos = fob.GroundPoint;
			// For a facility the butler stands beside it: half the facility width in tiles, e.g. 4
			// tiles wide moves 2 tile widths left or right.
			if( target.type == Target.Type.Facility ){
				var f = fob as FacilityBase;
				var moveX = f.GetGridSize().u * FarmRoot.Territory.Tiles.TileWidth / 2;
				switch(position){
					case ButlerPostion.Left:
						pos.x -= moveX;
						break;

					case ButlerPostion.Right:
						pos.x += moveX;
						break;
				}
			}
			return pos + (Vector3)offset;
		}
	}
}

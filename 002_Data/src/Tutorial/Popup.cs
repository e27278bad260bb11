/*
 * Serializable data for one tutorial popup: window kind, animation pose, description text and
 * asset name.
 */
using System;

namespace Tutorial
{
	[Serializable]
	public class Popup
	{
		public enum Type
		{
			Butler,
			Animation,
            Slidable
		}
		public enum AnimationType
		{
			Loop,
			Idle,
			Cough,
			GoPose,
			HiPose,
			Sweat
		}
		
		public Type type;
		public AnimationType animationType;
		public string description;
		public string asset;
	}
}

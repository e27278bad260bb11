/*
 * Creates tutorial indicators through the UIManager and pushes each one onto a single static
 * navigation controller built with the Stack type; Remove, RemoveTo and RemoveAll pop from it. UI
 * indicators are set up with an offset and drawn at the next unused depth and just below the next
 * unused render queue. Field indicators get a fixed depth and no offset.
 */
using UnityEngine;
using System;

namespace Tutorial
{
	[Serializable]
	public class IndicatorFactory
	{
		/// <summary>
		/// Static, so every caller shares one collection for the whole session, and its Count is
		/// what RemoveTo compares against.
		/// </summary>
		private static NavigationController indicatorNavigation = new NavigationController(null, NavigationController.NavigationType.Stack);
		
		public static Indicator GenerateForUI(GameObject target, Vector2 offset, Indicator.Direction direction = Indicator.Direction.Down, bool popOnDestroy = false, Indicator.LabelType labelType = Indicator.LabelType.Tap )
		{
			var indicator = SingletonBehaviour<UIManager>.Instance.GenerateUI<Indicator>();
			indicatorNavigation.PushUI(indicator, true);

			Util.Reparent(target, indicator.gameObject);
			indicator.Initialize(direction, Indicator.Type.UI, labelType, target, offset);
			indicator.BaseDepth = UIPanel.nextUnusedDepth;
			indicator.BaseRenderQueue = BaseUI.NextUnusedRenderQueue() - 1;
			indicator.popOnDestroy = popOnDestroy;
			
			return indicator;
		}

		public static Indicator GenerateForField(GameObject target, Vector2? offset = null, Indicator.Direction direction = Indicator.Direction.Down, Indicator.LabelType labelType = Indicator.LabelType.None)
		{
			var indicator = Generate(target, direction, labelType);
			indicatorNavigation.PushUI(indicator, true);

			return indicator;
		}

		public static void Remove()
		{
			indicatorNavigation.PopUI(true);
		}

		public static void RemoveTo(int leaveCount)
		{
			// Loops on Count rather than a fixed number of pops, so a leaveCount at or above the
			// current count pops nothing; e.g. with 3 pushed and leaveCount 1, two pops run.
			while (indicatorNavigation.Count > leaveCount) {
				indicatorNavigation.PopUI(false);
			}
		}
		
		public static void RemoveAll()
		{
			RemoveTo(0);
		}
		
		private static Indicator Generate(GameObject target, Indicator.Direction direction, Indicator.LabelType labelType)
		{
			var indicator = SingletonBehaviour<UIManager>.Instance.GenerateUI<Indicator>();
			indicator.Initialize(direction, Indicator.Type.FieldObject, labelType, target, null);
			indicator.BaseDepth = -2; // 手前のアバターに隠れないようにフィールドの場合は2つ手前に表示しておく
			return indicator;
		}
	}
}

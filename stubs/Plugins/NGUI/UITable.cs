// Stand-in for NGUI's UITable: places its children side by side in one row, each as wide and as high as its widgets.
using UnityEngine;

public class UITable : MonoBehaviour
{
	void Start()
	{
		Reposition();
	}

	/// <summary>
	/// Places the active children left to right in child order, each one's widgets starting where the
	/// previous one's end, their tops on the table's origin.
	/// </summary>
	public void Reposition()
	{
		var myTrans = transform;
		float x = 0f;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			var t = myTrans.GetChild(i);
			if (!t.gameObject.activeSelf) continue;

			var b = NGUIMath.CalculateRelativeWidgetBounds(t, false);
			var scale = t.localScale;
			var min = Vector3.Scale(b.min, scale);
			var max = Vector3.Scale(b.max, scale);

			var pos = t.localPosition;
			pos.x = x - min.x;
			pos.y = -max.y;
			t.localPosition = pos;
			x += max.x - min.x;
		}
	}
}

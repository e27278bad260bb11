/*
 * Places family-tree connector lines under the line sheet of the FamilyTreeUIRoot singleton. A
 * marriage line goes at a midpoint, while a child line is chosen by horizontal offset and adoption
 * and then laid out by ChildLine.
 */
using rallaren;
using System;
using UnityEngine;

[Serializable]
public class LineDrawer
{
	[SerializeField]
	private UISprite marriageLinePrefab;
	[SerializeField]
	private ChildLine childLinePrefab;
	[SerializeField]
	private ChildLine straightChildLinePrefab;
	[SerializeField]
	private ChildLine adopteeLinePrefab;
	[SerializeField]
	private ChildLine straightAdopteeLinePrefab;

	public void DrawMarrigeLine(Vector3 start, Vector3 end)
	{
		GameObject lineObject = Util.InstantiateTo(SingletonBehaviour<FamilyTreeUIRoot>.Instance.LineSheet, marriageLinePrefab.gameObject);
		// Lerp at 0.5 gives the midpoint, for example (0,0,0) and (200,0,0) give (100,0,0).
		lineObject.transform.localPosition = Vector3.Lerp(start, end, 0.5f);
	}

	public void DrawChildLine(Vector3 start, float endX, bool isAdopted)
	{
		ChildLine original = SelectChildLinePrefab(start, endX, isAdopted);
		GameObject lineObject = Util.InstantiateTo(SingletonBehaviour<FamilyTreeUIRoot>.Instance.LineSheet, original.gameObject);
		ChildLine childLine = lineObject.GetComponent<ChildLine>();
		childLine.Layout(start, endX);
	}

	/// <summary>
	/// The x difference is rounded before comparing. For example, 100.4 and 100 round to 0 and give
	/// a straight prefab, while 101 and 100 give 1 and an angled one.
	/// </summary>
	private ChildLine SelectChildLinePrefab(Vector3 start, float endX, bool isAdopted)
	{
		if (!Mathf.RoundToInt(start.x - endX).Equals(0))
		{
			return (!isAdopted) ? childLinePrefab : adopteeLinePrefab;
		}
		return (!isAdopted) ? straightChildLinePrefab : straightAdopteeLinePrefab;
	}
}

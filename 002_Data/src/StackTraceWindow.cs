/*
 * Error window that also puts the detail text in a trace label and resizes that label's collider.
 */
using UnityEngine;

public class StackTraceWindow : ErrorWindow
{
	[SerializeField]
	private UILabel traceLabel;

	public override void Initialize (string error, string detail, int? code = null)
	{
		base.Initialize (error, detail, code);
		traceLabel.text = detail;
		NGUITools.UpdateWidgetCollider(traceLabel.gameObject);
	}
}

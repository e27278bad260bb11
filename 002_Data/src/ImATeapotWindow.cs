/*
 * Error window whose main label shows the detail text instead of the error.
 */
using UnityEngine;

public class ImATeapotWindow : ErrorWindow
{
	public override void Initialize (string error, string detail, int? code = null)
	{
		base.Initialize (error, detail, code);
		errorLabel.text = detail;
	}
}

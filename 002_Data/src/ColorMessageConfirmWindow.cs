/*
 * Adds no behaviour, so these factories differ from ConfirmWindow's only in loading the prefab
 * named ColorMessageConfirmWindow.
 */
using UnityEngine;

public class ColorMessageConfirmWindow : ConfirmWindow {
	public static ColorMessageConfirmWindow GenerateYesNo(string message) {
		return ConfirmWindow.GenerateYesNo<ColorMessageConfirmWindow>(message);
	}
	
	public static ColorMessageConfirmWindow Generate(string message, string okString, string cancelString = null) {
		return ConfirmWindow.Generate<ColorMessageConfirmWindow>(message, okString, cancelString);
	}	
}

/*
 * Extends the standard confirm dialog with a second, separately colored attention line. Each
 * factory builds the window through the matching ConfirmWindow generator. It writes the attention
 * text only when the prefab has that label wired, so prefabs without it still work. AttentionColor
 * is write-only and assumes the label is assigned.
 */
using UnityEngine;

public class AttentionConfirmWindow : ConfirmWindow {
	[SerializeField]
	protected UILabel attentionLabel;

	public Color AttentionColor {
		set {
			attentionLabel.color = value;
		}
	}

	/// <summary>
	/// prefabName is passed through; when it is null or empty, the base loads the prefab named
	/// after this class.
	/// </summary>
	public static AttentionConfirmWindow GenerateOKCancel(string message, string attentionMessage, string prefabName = null) {
		var confirmWindow = ConfirmWindow.GenerateOKCancel<AttentionConfirmWindow>(message, prefabName);
		if (confirmWindow.attentionLabel != null) {
			confirmWindow.attentionLabel.text = attentionMessage;
		}
		return confirmWindow;
	}
	
	public static AttentionConfirmWindow GenerateYesNo(string message, string attentionMessage, string prefabName = null) {
		var confirmWindow = ConfirmWindow.GenerateYesNo<AttentionConfirmWindow>(message, prefabName);
		if (confirmWindow.attentionLabel != null) {
			confirmWindow.attentionLabel.text = attentionMessage;
		}
		return confirmWindow;
	}

	public static AttentionConfirmWindow Generate(string message, string attentionMessage, string okString, string cancelString = null, string prefabName = null) {
		var confirmWindow = ConfirmWindow.Generate<AttentionConfirmWindow>(message, okString, cancelString, prefabName);
		if (confirmWindow.attentionLabel != null) {
			confirmWindow.attentionLabel.text = attentionMessage;
		}
		return confirmWindow;		
	}
}

// Stands in for the UniPasteBoard plug-in: no system clipboard here; the text put on it is logged and kept.
using UnityEngine;

public static class UniPasteBoard
{
	static string clipBoard = "";

	public static void SetClipBoardString(string text)
	{
		Debug.Log("UniPasteBoard.SetClipBoardString: " + text);
		clipBoard = text;
	}
}

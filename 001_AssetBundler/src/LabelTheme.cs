/*
 * Serializable pairing of a string key with a color tint.
 */
using UnityEngine;

[System.Serializable]
public class LabelTheme
{
	public string key;
	public Color colorTint;
	public LabelTheme(){}
}

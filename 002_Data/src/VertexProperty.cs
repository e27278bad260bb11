/*
 * Serializable avatar placement record: a 2D vertex, vertical and horizontal directions, and
 * option flags.
 */
using System;
using UnityEngine;

[Serializable]
public struct VertexProperty
{
	public enum Vertical
	{
		Keep,
		Up,
		Down,
	}
	public enum Horizon
	{
		Keep,
		Left,
		Right,
	}

	public enum Option
	{
		WorkSkip,
		UpOnly,
		DownOnly,
	}

	public Vector2 vertex;
	public Vertical vertical;
	public Horizon horizon;
	public Option[] options;

	public bool ContainsOption(Option opt)
	{
		// A default struct leaves options null, as Array.Resize does in DecoFacilityProperty. Null
		// or empty arrays report no options.
		if (options == null)
		{
			return false;
		}
		if (options.Length <= 0)
		{
			return false;
		}
		return Array.Exists(options, (Option o) => o == opt);
	}
}

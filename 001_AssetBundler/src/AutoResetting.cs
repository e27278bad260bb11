/*
 * Holds a value that is handed out once: GetAndReset returns the stored value and puts the default
 * back, so a repeat call without Set yields the default.
 */
using System.Runtime.InteropServices;

public sealed class AutoResetting<T>
{
	private T extractableValue;
	private T defaultValue;

	public AutoResetting([Optional]T defaultValue)
	{
		this.defaultValue = defaultValue;
	}

	public AutoResetting<T> Set(T extractableValue)
	{
		this.extractableValue = extractableValue;
		return this;
	}

	public T GetAndReset()
	{
		var result = this.extractableValue;
		this.extractableValue = this.defaultValue;
		return result;
	}
}

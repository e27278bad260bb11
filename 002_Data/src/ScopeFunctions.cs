using System;

/// <summary>
/// Kotlin-style scope functions: Let hands a value to a function and returns its result, Also hands
/// it to an action and returns the value itself.
/// </summary>
public static class ScopeFunctions
{
	public static R Let<T, R>(this T self, Func<T, R> block)
	{
		return block(self);
	}

	public static T Also<T>(this T self, Action<T> block)
	{
		block(self);
		return self;
	}
}

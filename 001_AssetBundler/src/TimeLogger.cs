/*
 * Logs messages prefixed with seconds since the last Init, to three decimals.
 */
using UnityEngine;

public class TimeLogger
{
	static float start = 0;
	
	public static void Init()
	{
		start = Time.realtimeSinceStartup;
	}
	
	public static void Log(string message)
	{
		Debug.Log((Time.realtimeSinceStartup-start).ToString("0.000") + " : " + message);
	}
}

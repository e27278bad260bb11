/*
 * Registers a URL handler at startup that, for the marriage host, passes the first path segment on
 * as an avatar code.
 */
using System;

using UnityEngine;
using UniRx;

public class URLSchemeHandler
{
	private static string MarriageActionHost = "marriage";

	public static void Initialize()
	{
		URLScheme.Setup();
		URLScheme.Register(OnOpenURL);
	}

	public static void OnOpenURL(Uri uri)
	{
		if (uri.Host == MarriageActionHost)
		{
			try
			{
				// For the path "/ABC", Split yields "" and "ABC", so index 1 holds the code.
				string avatarCode = uri.AbsolutePath.Split('/')[1];
				SequenceURLPropose.SetAvatarCode(avatarCode);
			}
			catch(Exception e)
			{
				Debug.LogWarning(e);
			}
		}
	}
}

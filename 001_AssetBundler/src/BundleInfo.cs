/*
 * Exposes the device identifier, the bundle identifier and the version from Unity. Each is read on
 * first access and reused afterwards.
 */
using System;
using UnityEngine;

public class BundleInfo
{
    private static string _cachedUdid;
    private static string _cachedIdentifier;
    private static string _cachedVersion;

    public static string Udid
    {
        get
        {
            // The cache is tested against null, so if Unity returns null the value is fetched
            // again on the next access.
            if (_cachedUdid == null)
            {
                _cachedUdid = _GetBundleUdid();
            }

            return _cachedUdid;
        }
    }

    public static string Identifier
    {
        get
        {
            if (_cachedIdentifier == null)
            {
                _cachedIdentifier = _GetBundleIdentifier();
            }

            return _cachedIdentifier;
        }
    }

    public static string Version
    {
        get
        {
            if (_cachedVersion == null)
            {
                _cachedVersion = _GetBundleVersion();
            }

            return _cachedVersion;
        }
    }

    /// <summary>
    /// AuthRequest sends this value as its X-Vendor-Id header.
    /// </summary>
    private static string _GetBundleUdid()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    private static string _GetBundleIdentifier()
    {
        return Application.bundleIdentifier;
    }

    private static string _GetBundleVersion()
    {
        return Application.version;
    }
}

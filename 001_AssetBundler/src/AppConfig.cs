/*
 * Holds app-wide static settings: one shared AppEnvironment, a PlayerPrefs key prefix, the
 * version, and fixed language and platform answers.
 */
using System;
using UnityEngine;

public class AppConfig
{
    public static AppEnvironment Environment = new AppEnvironment();

    public const string PlayerPrefsKeyPrefix = "Beldatra/littlebigfamily/";

    public static string Version = BundleInfo.Version;
    /// <summary>
    /// Fixed to TraditionalChinese, so IsJapanese is false and the language-switched config classes
    /// all pick their Chinese hosts.
    /// </summary>
    public static Localizer.Language Language {
        get {
            return Localizer.Language.TraditionalChinese;
        }
    }
    
    public static bool IsJapanese {
        get { return Language == Localizer.Language.Japanese; }
    }

    public static bool IsAndroid {
        get {
            return true;
        }
    }
    
    public static bool IsIOS {
        get {
           return false;
        }
    }
}

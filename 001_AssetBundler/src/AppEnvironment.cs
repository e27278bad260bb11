/*
 * Tracks which server environment the app targets and the endpoint data received for it. Current
 * starts from an encrypted override file when one exists, otherwise from Default.
 * PersistentOverride writes that file, while MemoryOverride changes Current alone until the next
 * reset. Endpoint and AssetHost read whatever was last passed to Update.
 */
using System;
using System.IO;
using UnityEngine;
using ZaldeTia;
using ZaldeTia.UnityDataPath;
using Data;

public class AppEnvironment
{
    /// <summary>
    /// Values are distinct powers of two, from Local 1 up to Review 16, and the environment
    /// switches elsewhere match only these single values.
    /// </summary>
    public enum Option
    {
        Local       = 1 << 0,
        Development = 1 << 1,
        Staging     = 1 << 2,
        Production  = 1 << 3,
        Review      = 1 << 4,
    }

    // 実装時に各ビルドで切り替えてください
    public Option Default = Option.Production;

    // 現在の実行環境
    public Option Current;

    // 実行環境を固定したかどうか
    string savePath = DataPath.InternalFilesPath + "/app_environment.dat";

    Data.AppEnvironment data;

    public AppEnvironment()
    {
        Current = this.PersistentOrDefault();
    }

    // 永続的な環境変更がされているかどうか
    public bool IsPresistentlyOverridden
    {
        get { return File.Exists(savePath); }
    }

    public bool IsReady
    {
        get { return !string.IsNullOrEmpty(Endpoint); }
    }

    public string Endpoint
    {
        get { return data.endpoint; }
    }

    public string AssetHost
    {
        get { return data.assetHost; }
    }

    public void Update(Data.AppEnvironment data)
    {
        this.data = data;
        Debug.Log(string.Format(
            "[<color=yellow>AppEnvironment</color>]Set ready: {0}\nAssetHost: {1}",
            this.Endpoint,
            this.AssetHost));
    }
        
    public Option PersistentOrDefault()
    {
        var env = Default;
        if (File.Exists(savePath))
            env = (Option)Enum.Parse(typeof(Option), AESEncryption.Decrypt(File.ReadAllText(savePath)));
        return env;
    }

    public Option PersistentOverride(Option env)
    {
        File.WriteAllText(savePath, AESEncryption.Encrypt(env.ToString()));
        return Current = env;
    }

    public Option ResetPresistentOverride()
    {
        // File.Delete does not throw for a missing file, so a reset also works when no override
        // was saved.
        File.Delete(savePath);
        return Current = PersistentOrDefault();
    }

    public Option MemoryOverride(Option env)
    {
        return Current = env;
    }

    public Option ResetMemoryOverride()
    {
        // This rereads the file, so a persistent override survives this reset and only a memory
        // override is dropped.
        return Current = PersistentOrDefault();
    }
}

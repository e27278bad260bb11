/*
 * Prunes files with one extension under a directory tree once their last access is older than
 * expiredDays, or removes the whole directory. TryCleanup limits how often Cleanup runs per
 * instance by remembering the last run. CacheAllClearAsync does the full removal through a
 * CielaSpike background coroutine.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using CielaSpike;

public class CacheCleaner {
    public int expiredDays = 14;

    private DateTime? lastCacheCleanup;

    private string targetDirectory;
    private string targetExt;

    public CacheCleaner(string targetDirectory, string targetExt) {
        this.targetDirectory = targetDirectory;
        this.targetExt = targetExt;
    }

    public void TryCleanup() {
        // TimeSpan.Days truncates, so after 1 day 23 hours Days is 1 and the run is skipped; runs
        // resume once two whole days have passed.
        if ( lastCacheCleanup != null && (DateTime.Now - lastCacheCleanup.Value).Days <= 1 )
            return;

        Cleanup();
        lastCacheCleanup = DateTime.Now;
    }

    public void Cleanup() {
        if ( !Directory.Exists( targetDirectory ) )
            return;

        var paths = Directory.GetFiles( targetDirectory, "*." + targetExt, SearchOption.AllDirectories );
        foreach ( var path in paths ) {
            var lastAccessTime = File.GetLastAccessTime( path );
            // With the default of 14, a file unaccessed for 14 whole days stays and one unaccessed
            // for 15 days is deleted.
            if ( (DateTime.Now - lastAccessTime).Days > expiredDays ) {
                try {
                    File.Delete( path );
                } catch {
                    Debug.LogWarning( "Cache Cleaner delete failed : " + path );
                }
            }
        }
    }
    // 連番AssetBundleを削除する
    public void CacheAllClear() {
        if ( Directory.Exists( targetDirectory ) ) {
            Directory.Delete( targetDirectory, true );
        } else {
            Debug.Log ( "Not exist cache directory : " + targetDirectory );
        }
    }
    public Coroutine CacheAllClearAsync( MonoBehaviour runner ) { return runner.StartCoroutineAsync( RunClear () ); }

    IEnumerator RunClear() {
        CacheAllClear ();
        yield return Ninja.JumpToUnity;
    }
}

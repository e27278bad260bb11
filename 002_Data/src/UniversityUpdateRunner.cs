/*
 * Polls university counts and ranks in a coroutine that OnEnable starts only after Initialize has
 * stored the collection and the callbacks. Each round waits in one-second steps while Pending is
 * set or no update is due, and stops if an error is showing. Otherwise it calls onUpdateStart,
 * waits for UpdateCountAndRanks to finish, and calls onUpdateEnd. It also stops once no university
 * can take entries, and Stop ends it at any time.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 大学選択と大学エントリーで共有する Update 処理
/// </summary>
public class UniversityUpdateRunner : MonoBehaviour
{
    private UniversityCollection universities;
    private Action onUpdateStart;
    private Action onUpdateEnd;
    public bool Pending { get; set; }

    public void Initialize(Action onUpdateStart, Action onUpdateEnd)
    {
        universities = IngameController.Instance.Universities;
        this.onUpdateStart = onUpdateStart;
        this.onUpdateEnd = onUpdateEnd;
    }

    public bool Initialized { get { return universities != null; } }

    public void Stop()
    {
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        // Initialize must run before the object is enabled, or polling waits until the next
        // enable.
        if (!Initialized) {
            return;
        }
        StartCoroutine(UpdateLatestRank());
    }

    private IEnumerator UpdateLatestRank()
    {
        while (true) {
            while (Pending || !universities.ShouldUpdateCountAndLatestRanks) {
                yield return new WaitForSeconds(1);
            }

            if (ErrorHandler.Showing) {
                break;
            }

            bool check = false;
            if (onUpdateStart != null) {
                onUpdateStart();
            }
            Debug.Log("======>>> Latest Rank Update");
            universities.UpdateCountAndRanks()
                .Done(_ => {
                    check = true;
                }).AddTo(this);

            // Yields one frame at a time until the Done callback sets check.
            while (!check) {
                yield return null;
            }

            if (onUpdateEnd != null) {
                onUpdateEnd();
            }

            // With no university taking entries there is nothing left to refresh, so the loop ends
            // instead of waiting.
            if (!universities.ExistsCanEntry) {
                break;
            }
            yield return new WaitForSeconds(1);
        }
    }
}

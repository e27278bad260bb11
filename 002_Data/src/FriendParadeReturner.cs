/*
 * Each frame, once the position leaves the parade return area, this component destroys itself, and
 * OnDestroy then invokes onPut.
 */
using System;
using UnityEngine;

/// <summary>
/// パレードエリアから外れた場合の処理
/// </summary>
public class FriendParadeReturner : MonoBehaviour
{
    public Action onPut;

    void Update()
    {
        // パレードエリア内であれば何もしない
        if (FarmRoot.ParadeGuide.InsideReturnArea(transform.position))
        {
            return;
        }

        // 送還
        Destroy(this);
    }

    void OnDestroy()
    {
        if (onPut != null) { onPut(); }
    }
}

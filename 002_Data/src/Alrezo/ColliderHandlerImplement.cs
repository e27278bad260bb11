/*
 * Tracks an enable flag per tag for one collider and keeps the collider on only while every stored
 * flag is true. Null tags become the empty tag, whose entry is seeded from the collider's state at
 * construction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniLinq;

namespace Alrezo
{
    [Serializable]
    public class ColliderHandlerImplement
    {
        Dictionary<string, bool> enableDic = new Dictionary<string, bool>();
        ICollierHandler handler;

        public ColliderHandlerImplement(ICollierHandler handler)
        {
            this.handler = handler;
            enableDic[string.Empty] = handler.GetColliderState();
        }

        public bool GetEnabled(string tag)
        {
            tag = tag ?? string.Empty;
            if (enableDic.ContainsKey(tag))
                return enableDic[tag];
            else if (tag != string.Empty)
                return true;
            else
                return handler.GetColliderState();
        }

        public void SetEnabled(bool flg, string tag)
        {
            tag = tag ?? string.Empty;
            enableDic[tag] = flg;
            // Example: with the empty tag true and "door" false, the collider stays off until
            // "door" is set true again; a tag never set reads as enabled.
            handler.SetColliderState(enableDic.Values.All(e => e));
        }

        public Dictionary<string, bool>.Enumerator GetEnumerator()
        {
            return enableDic.GetEnumerator();
        }
	}
}

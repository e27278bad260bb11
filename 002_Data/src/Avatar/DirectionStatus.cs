/*
 * Holds a facing as two serialized flags, front and left, both true by default. They can be set
 * one by one or copied from another instance.
 */
using System;
using UnityEngine;

namespace Avatar
{
    /// <summary>
    /// 向き情報
    /// </summary>
    [Serializable]
    public class DirectionStatus
    {
        [SerializeField]
        private bool front;
        [SerializeField]
        private bool left;
        public DirectionStatus()
        {
            // 初期状態は正面・左向き
            Set(true, true);
        }

        public bool IsFront { get { return front; } }
        public bool IsLeft { get { return left; } }

        /// <summary>
        /// 向きを状態を個別指定
        /// </summary>
        /// <param name="f"></param>
        /// <param name="l"></param>
        public void Set(bool f, bool l)
        {
            front = f;
            left = l;
        }
        /// <summary>
        /// 向きの状態を指定
        /// </summary>
        /// <param name="other"></param>
        public void Set(DirectionStatus other)
        {
            // Reads the other instance's properties without a null check, so a null argument
            // throws.
            front = other.IsFront;
            left = other.IsLeft;
        }
    }
}

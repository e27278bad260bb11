/*
 * Holds one serialized list of parade members set in the inspector; Members returns that same
 * list, so changes made through it affect the line.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParadeTroopsLine : MonoBehaviour
{
    // フィールド

    /// <summary>モブメンバー</summary>
    [SerializeField]
    private List<ParadeTroopsControlGenerator> members = new List<ParadeTroopsControlGenerator>();

    // プロパティ

    public List<ParadeTroopsControlGenerator> Members
    {
        get
        {
            return this.members;
        }
    }
}

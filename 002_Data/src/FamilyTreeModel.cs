/*
 * Serializable model whose only own field is an array of CoupleData children.
 */
using UnityEngine;
using UniRx;

[System.Serializable]
public class FamilyTreeModel : BaseModel
{
    public CoupleData[] children;
}

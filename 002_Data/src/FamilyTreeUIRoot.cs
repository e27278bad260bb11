/*
 * Singleton that exposes the scene objects the family tree draws into: the sheet that parents
 * record cards, its origin transform, and a line sheet.
 */
using UnityEngine;

public class FamilyTreeUIRoot : SingletonBehaviour<FamilyTreeUIRoot>
{
    [SerializeField] GameObject familyRecordSheet;
    [SerializeField] Transform familyRecordSheetOrigin;
    [SerializeField] GameObject lineSheet;

    public GameObject FamilyRecordSheet
    {
        get { return familyRecordSheet; }
    }

    public Transform FamilyRecordSheetOrigin
    {
        get { return familyRecordSheetOrigin; }
    }

    public GameObject LineSheet
    {
        get { return lineSheet; }
    }
}

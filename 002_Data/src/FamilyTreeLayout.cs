/*
 * Places family records on a grid and connects them. Each generation is a row, and each family
 * line owns two adjacent columns, blood relative first and spouse second. For every top-level
 * subtree, all records are placed first and the lines are drawn afterwards, because child lines
 * read the positions of both parent and child records.
 */
using System;
using UnityEngine;

[Serializable]
public class FamilyTreeLayout
{
    [SerializeField] FamilyRecord familyRecordPrefab;
    [SerializeField] int gridWidth;
    [SerializeField] int gridHeight;
    [SerializeField] LineDrawer lineDrawer;

    private Vector3? _origin;
    private Vector3 origin
    {
        get
        {
            // The origin is read from the UI root once and then cached.
            if (_origin.HasValue)
            {
                return _origin.Value;
            }

            _origin = SingletonBehaviour<FamilyTreeUIRoot>.Instance.FamilyRecordSheetOrigin.localPosition;
            return _origin.Value;
        }
    }


    /// <summary>
    /// The root couple gets no records of its own; only its descendants are shown.
    /// </summary>
    public void Layout(PrimogenialCouple couple)
    {
        foreach (var offspring in couple.Children)
        {
            Layout(offspring);
        }
    }

    public void Layout(OffspringCouple couple)
    {
        couple.ApplyToDescendent(LayoutSingleCouple);
        couple.ApplyToDescendent(DrawChildLine);
    }

    private void LayoutSingleCouple(OffspringCouple couple)
    {
        couple.InstantiateBloodRelative(SingletonBehaviour<FamilyTreeUIRoot>.Instance.FamilyRecordSheet, familyRecordPrefab.gameObject);
        if (couple.HasSpouse())
        {
            couple.InstantiateSpouse(SingletonBehaviour<FamilyTreeUIRoot>.Instance.FamilyRecordSheet, familyRecordPrefab.gameObject);
        }

        LayoutRecord(couple.BloodRelative, couple.Generation - 1, BloodRelativeColumn(couple.FamilyLine));
        if (couple.HasSpouse())
        {
            LayoutRecord(couple.Spouse, couple.Generation - 1, SpouseColumn(couple.FamilyLine));
            DrawMarrigeLine(couple);
        }
    }

    private void DrawChildLine(OffspringCouple couple)
    {
        foreach (var child in couple.Children)
        {
            DrawChildLineBetween(couple, child);
        }
    }

    private void DrawChildLineBetween(OffspringCouple parent, OffspringCouple child)
    {
        // Without a spouse, the line starts at the blood relative's record.
        if (!parent.HasSpouse())
        {
            lineDrawer.DrawChildLine(parent.BloodRelative.transform.localPosition, child.BloodRelative.transform.localPosition.x, child.IsAdopted);
        }
        else
        {
            // With a spouse, the line starts midway between the two records.
            lineDrawer.DrawChildLine(MidPositionOfCouple(parent), child.BloodRelative.transform.localPosition.x, child.IsAdopted);
        }
    }

    int BloodRelativeColumn(int familyLine)
    {
        return (familyLine) * 2;
    }

    int SpouseColumn(int familyLine)
    {
        return (familyLine) * 2 + 1;
    }

    void LayoutRecord(FamilyRecord record, int row, int column)
    {
        record.transform.localPosition = RowColToPosition(row, column);
    }

    Vector2 RowColToPosition(int row, int column)
    {
        var originPosition = origin;
        // Rows run downwards. For example, gridWidth 100, gridHeight 150, row 2 and column 5 give
        // the origin plus (500, -300).
        return new Vector2(originPosition.x +  (gridWidth * column), origin.y - (gridHeight * row));
    }

    void DrawMarrigeLine(OffspringCouple couple)
    {
        lineDrawer.DrawMarrigeLine(couple.BloodRelative.transform.localPosition, couple.Spouse.transform.localPosition);
    }

    Vector3 MidPositionOfCouple(OffspringCouple couple)
    {
        return Vector3.Lerp(couple.BloodRelative.transform.localPosition, couple.Spouse.transform.localPosition, 0.5f);
    }
}

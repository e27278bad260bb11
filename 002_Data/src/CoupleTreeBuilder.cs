/*
 * Prepares a parsed couple tree for layout by numbering generations by depth and then giving every
 * couple a family line. The blood lines mirror the couple tree. Head couples are resolved in
 * ascending head generation, so earlier heads claim priority 0 at each branch. Children are then
 * sorted by that priority, and a depth-first pass hands out family-line numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using rallaren;

public class CoupleTreeBuilder
{
    public void Build(PrimogenialCouple root)
    {
        AssignGeneration(root);
        BuildFamilyLine(root);
    }

    void AssignGeneration(PrimogenialCouple couple)
    {
        couple.ApplyToEachDepth((couples, depth) =>
            couples.Each(c => c.SetGeneration(depth))
        );
    }

    void BuildFamilyLine(PrimogenialCouple root)
    {
        BuildBloodLine(root);
        RefineChildOrderInTree(root);
        AssignFamilyLine(root);
    }

    void BuildBloodLine(PrimogenialCouple root)
    {
        InitBloodLine(root);
        Dictionary<int, OffspringCouple> headCouples = CollectHeadCouples(root);
        ResolveBloodLine(headCouples);
    }

    static void InitBloodLine(PrimogenialCouple root)
    {
        root.AssignBloodLine(new BloodLine());
        root.ApplyToDescendent(parent =>
            parent.Children.Each(child =>
                child.AssignBloodLine(parent.BloodLine.CreateChild())
            )
        );
    }

    Dictionary<int, OffspringCouple> CollectHeadCouples(PrimogenialCouple root)
    {
        var result = new Dictionary<int, OffspringCouple>();
        foreach (var topOffspring in root.Children)
        {
            topOffspring.ApplyToDescendent(c => {
                // A couple can register under both its blood relative's head generation and its
                // spouse's. A repeated generation makes Dictionary.Add throw.
                if (c.IsBloodRelativeHead)
                {
                    result.Add(c.BloodRelativeHeadGeneration, c);
                }
                if (c.HasSpouse() && c.IsSpouseHead)
                {
                    result.Add(c.SpouseHeadGeneration, c);
                }
            });
        }
        return result;
    }

    void ResolveBloodLine(Dictionary<int, OffspringCouple> headCouples)
    {
        List<int> generationNumbers = headCouples.Keys.ToList();
        generationNumbers.Sort();

        var couplesForBlood = generationNumbers.Map(i => headCouples[i]);
        foreach (OffspringCouple blood in couplesForBlood)
        {
            RunBackAndResolveBloodLine(blood.BloodLine);
        }
    }

    void RunBackAndResolveBloodLine(BloodLine bloodLine)
    {
        var cursor = bloodLine;
        // The walk stops at the first node already resolved by an earlier head. The root resolves
        // without moving, which also ends the loop. For example, heads found first in child A and
        // then in child B of one couple give A priority 0 and B priority 1.
        while (!cursor.IsPriorityResolved())
        {
            cursor.ResolvePriority();
            if (cursor.Parent != null)
            {
                cursor = cursor.Parent;
            }
        }
    }

    void RefineChildOrderInTree(PrimogenialCouple root)
    {
        root.ApplyToEachDepth((couples, depth) =>
            couples.Each(c => c.SortChildByBloodLinePriority())
        );
    }

    void AssignFamilyLine(PrimogenialCouple root)
    {
        var familyLine = 0;
        root.ApplyDepthFirst(c =>
        {
            // Pre-order visits the first child, which has priority 0, right after its parent, so
            // that child continues the parent's line. Any other priority opens the next line
            // number.
            if (c.BloodLine.Priority == 0)
            {
                c.SetFamilyLine(familyLine);
            }
            else
            {
                familyLine++;
                c.SetFamilyLine(familyLine);
            }
        });
    }
}

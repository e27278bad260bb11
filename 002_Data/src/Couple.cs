/*
 * Base class for nodes of the family tree. Subclasses supply the child list, and the builder fills
 * in generation, family line and blood line. It offers breadth-first, depth-first and per-level
 * traversals, lookup by a path of child indices, and sorting of children by blood-line priority.
 */
using System;
using System.Collections.Generic;
using rallaren;

public abstract class Couple
{
    private int generation;
    private int familyLine;
    private BloodLine bloodLine;

    public abstract List<OffspringCouple> Children {
        get;
    }

    protected Couple()
    {
    }

    public int Generation {
        get { return generation; }
    }

    public int FamilyLine {
        get { return familyLine; }
    }

    public BloodLine BloodLine {
        get { return bloodLine; }
    }

    public void SetGeneration(int generation)
    {
        this.generation = generation;
    }

    public void SetFamilyLine(int familyLine)
    {
        this.familyLine = familyLine;
    }

    public void ApplyToDescendent(Action<Couple> action)
    {
        action(this);
        // This traversal is breadth-first. Each level's children are collected before the action
        // runs on that level, so a parent is always visited before its children.
        var cursors = new List<OffspringCouple>(Children);

        while (cursors.Count > 0)
        {
            var nextCursors = cursors.Map(c => c.Children).Flatten().ToList();
            cursors.Each(c => action(c));
            cursors.Clear();
            cursors = nextCursors;
        }
    }

    public void ApplyDepthFirst(Action<Couple> action)
    {
        var stack = new Stack<Couple>();
        var reverseBuffer = new Stack<Couple>();
        stack.Push(this);

        while (stack.Count > 0)
        {
            var node = stack.Pop();
            action(node);

            // Enumerating a Stack yields the last push first. Children A, B, C are therefore
            // pushed onto the stack as C, B, A, and A is popped next, which keeps the pre-order in
            // list order.
            node.Children.Each(c => reverseBuffer.Push(c));
            reverseBuffer.Each(c => stack.Push(c));
            reverseBuffer.Clear();
        }
    }

    public void ApplyToEachDepth(Action<List<Couple>, int> actionForCouplesAndDepth)
    {
        var depth = 0;
        var cursors = new List<Couple> { this };
        while (cursors.Count > 0)
        {
            var nextCursors = cursors.Map(c => c.Children).Flatten().Cast<OffspringCouple, Couple>().ToList();
            actionForCouplesAndDepth(cursors, depth);
            cursors.Clear();
            cursors = nextCursors;
            depth++;
        }
    }

    public OffspringCouple Dig(params int[] childIndices)
    {
        var node = (Couple)this;
        foreach (var index in childIndices)
        {
            node = node.Children[index];
        }
        // With no indices, this returns null when called on a couple that is not an
        // OffspringCouple.
        return node as OffspringCouple;
    }

    public void AssignBloodLine(BloodLine bloodLine)
    {
        this.bloodLine = bloodLine;
    }

    public void SortChildByBloodLinePriority()
    {
        Children.Sort((left, right) => left.bloodLine.Priority - right.bloodLine.Priority);
    }
}

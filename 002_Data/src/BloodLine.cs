/*
 * Models lineage as a tree in which each node keeps its children in two orders: the order they
 * were created and the order they were resolved. A child's Priority is its index in the resolution
 * order, so the first resolved child gets 0. ResolvePriority should run once per node, since a
 * second call appends the node to its parent's list again.
 */
using System;
using System.Collections.Generic;
using rallaren;

public class BloodLine : IDisposable
{
    private BloodLine parent;
    private List<BloodLine> children = new List<BloodLine>();
    private List<BloodLine> prioritizedChildren = new List<BloodLine>();

    private bool resolved;
    private int priority;

    public BloodLine() {
        this.parent = null;
    }

    private BloodLine(BloodLine parent)
    {
        this.parent = parent;
    }

    public BloodLine Parent
    {
        get { return parent; }
    }

    public int Priority
    {
        get { return priority; }
    }

    public BloodLine CreateChild()
    {
        BloodLine lineOfChild = new BloodLine(this);
        children.Add(lineOfChild);
        return lineOfChild;
    }

    public bool IsPriorityResolved()
    {
        return resolved;
    }

    public bool IsChildrenPriorityResolved()
    {
        return children.Count == prioritizedChildren.Count;
    }

    /// <summary>
    /// The root is only marked resolved, and its priority stays 0.
    /// </summary>
    public void ResolvePriority()
    {
        resolved = true;
        if (parent == null)
        {
            return;
        }
        this.priority = parent.PrioritizeChild(this);
    }

    private int PrioritizeChild(BloodLine child)
    {
        prioritizedChildren.Add(child);
        return prioritizedChildren.Count - 1;
    }

    public BloodLine GetChildWithPriority(int priority)
    {
        return prioritizedChildren[priority];
    }

    public static void DisposeTree(BloodLine root) {
        var cursors = new List<BloodLine>();
        cursors.Add(root);

        // Each level's children are gathered before that level is disposed, because Dispose clears
        // the children list.
        while(cursors.Count > 0) {
            var nextCursors = cursors.Map(c => c.children).Flatten().ToList();
            cursors.Each(c => c.Dispose());
            cursors = nextCursors;
        }
    }

    public void Dispose() {
        parent = null;
        children = null;
        prioritizedChildren = null;
    }
}

/*
 * Holds at most one selected item, compared with Equals; selecting another item replaces it, and a
 * null target throws.
 */
using System;

public class SingleSelector<T> : Selector<T>
{
	/// <summary>
	/// Stored as object so that null can mark no selection.
	/// </summary>
	private object selected;

	public T Selected { get { return (T) selected; } private set { selected = value; } }

	public bool IsAnySelected
	{
		get
		{
			return this.selected != null;
		}
	}

	public override void Select(T target)
	{
		if( target == null )
			throw new System.NullReferenceException();
		if( IsSelected( target ) )
			return;

		Selected = target;
	}

	public void Unselect()
	{
		selected = null;
	}

	public override bool IsSelected(T target)
	{
		if( !IsAnySelected ) return false;
		return Selected.Equals( target );
	}
}

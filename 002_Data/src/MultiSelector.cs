/*
 * Keeps an ordered list of distinct selected items, compared with Equals; a null target throws
 * instead of being stored.
 */
using System.Collections.Generic;

public class MultiSelector<T> : Selector<T>
{
	public List<T> Selecteds { get; private set; }

	public MultiSelector() {
		Selecteds = new List<T> ();
	}

	public bool IsAnySelected
	{
		get
		{
			return this.Selecteds.Count > 0;
		}
	}

	/// <summary>
	/// Selecting an item that is already selected does nothing, so the list never holds duplicates.
	/// </summary>
	public override void Select(T target)
	{
		if( target == null )
			throw new System.NullReferenceException();
		if( IsSelected( target ) )
			return;

		Selecteds.Add( target );
	}

	public void Unselect( T target )
	{
		if( target == null )
			throw new System.NullReferenceException();
		if( !IsSelected( target ) )
			return;

		Selecteds.Remove( target );
	}

	public void UnselectAll()
	{
		Selecteds.Clear();
	}

	public override bool IsSelected(T target)
	{
		// This is a linear scan, so each check costs time in proportion to the selection size.
		return Selecteds.Exists( selected => selected.Equals( target ) );
	}
}

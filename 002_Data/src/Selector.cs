/// <summary>
/// Base contract for selection holders: select a target and ask whether it is selected.
/// </summary>
public abstract class Selector<T>
{
	public abstract void Select( T target );
	public abstract bool IsSelected( T target );
}

namespace ZaldeTia
{
	/// <summary>
	/// A straight line, ray or segment in the space of T.
	/// </summary>
	public interface LineBase<T>
	{
		T GetNearestPoint(T point);
	}
}

/// <summary>
/// Progress of a load: the share done (0 to 1), whether it is still running, and what is loading.
/// </summary>
public interface IProgressive
{
	float Loaded { get; }
	bool IsDone { get; }
	bool IsLoading { get; }
	string Tag { get; }
}

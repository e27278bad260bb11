/*
 * Tracks progress as a done count over a total count, with pending tag strings that Increment
 * removes as named items finish.
 */
using System.Collections.Generic;
using System.Linq;

public class CompoundProgress : IProgressive
{
	private int doneCount;
	private int totalCount;
	private readonly List<string> tags = new List<string>();

	public CompoundProgress()
	{
		this.doneCount = 0;
		this.totalCount = 0;
		this.tags.Clear();
	}

	public CompoundProgress(int total, IEnumerable<string> tags = null)
		: this()
	{
		this.totalCount = total;
		if (tags != null)
			this.tags.AddRange(tags);
	}

	public float Loaded
	{
		get
		{
			// With no total, progress reads as complete rather than dividing by zero.
			if (this.totalCount == 0)
				return 1f;

			// 1f forces float division; e.g. 3 done of 4 gives 0.75.
			return 1f * doneCount / this.totalCount;
		}
	}
	/// <summary>
	/// Exact equality: overshooting through Increment or SetDoneCount leaves IsDone false and
	/// Loaded above 1, e.g. 5 of 4 gives 1.25.
	/// </summary>
	public bool IsDone { get { return this.doneCount == this.totalCount; } }
	public bool IsLoading { get { return !this.IsDone; } }

	public string Tag
	{
		get
		{
			if (this.IsDone)
				return string.Empty;

			return string.Join("\n", this.tags.Where(t => !string.IsNullOrEmpty(t)).ToArray());
		}
	}

	public void AddToTotal(int by = 1, IEnumerable<string> tags = null)
	{
		this.totalCount += by;
		if (tags != null)
			this.tags.AddRange(tags);
	}

	public void Increment(int by = 1, IEnumerable<string> tags = null)
	{
		this.doneCount += by;
		// List.Remove drops only the first matching tag, so duplicate tags need one removal each.
		if (tags != null)
			foreach (var tag in tags)
				this.tags.Remove(tag);
	}

	public void Increment(string tag)
	{
		this.Increment(1, new[] { tag });
	}

	public void SetDoneCount(int count)
	{
		this.doneCount = count;
	}

	public static CompoundProgress Empty { get { return new CompoundProgress(); } }
}

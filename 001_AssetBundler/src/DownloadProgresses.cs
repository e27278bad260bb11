/*
 * Averages per-id download fractions into one Loaded value, listing ids not yet reported as
 * pending tags.
 */
using System.Collections.Generic;
using System.Linq;

public class DownloadProgresses : IProgressive
{
	private Dictionary<string, float> reference;
	private List<string> tags;

	protected DownloadProgresses()
	{
		this.Loaded = 0f;
		this.reference = new Dictionary<string, float>();
		this.tags = new List<string>();
	}

	public DownloadProgresses(List<string> uids)
		: this()
	{
		uids.ForEach(id =>
		{
			this.reference.Add(id, 0f);
			this.tags.Add(id);
		});
	}

	public float Loaded { get; private set; }
	/// <summary>
	/// Loaded changes only in Update, so an id added later leaves it unchanged until the next
	/// Update.
	/// </summary>
	public bool IsLoading { get { return this.Loaded < 1f; } }
	public bool IsDone { get { return !this.IsLoading; } }

	public string Tag
	{
		get
		{
			if (this.IsDone)
				return string.Empty;

			return string.Join("\n", this.tags.Where(t => !string.IsNullOrEmpty(t)).ToArray());
		}
	}

	public void Add(string id)
	{
		// Dictionary.Add throws on a duplicate id.
		this.reference.Add(id, 0f);
		this.tags.Add(id);
	}

	public void Update(string id, float value)
	{
		this.reference[id] = value;
		this.tags.Remove(id);
		// Mean over all ids; e.g. three ids reported as 1, 0.5 and 0 give 0.5.
		this.Loaded = this.reference.Values.Sum() / this.reference.Count;
	}

	public static DownloadProgresses Empty
	{
		// Empty starts at 1 so it reads as done with no ids.
		get { return new DownloadProgresses { Loaded = 1f }; }
	}
}

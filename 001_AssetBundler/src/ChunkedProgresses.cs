/*
 * Combines child progress indicators into one value, each child counting for an equal 1/chunkSize
 * share, and builds a multi-line status text from their tags. The share is fixed when the object
 * is built, so the total only reaches 1 once chunkSize children have been added and all of them
 * are done.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using System.Linq;

public class ChunkedProgresses : IProgressive
{
	protected readonly List<IProgressive> indicators = new List<IProgressive>();
	protected readonly Dictionary<IProgressive, string> tags = new Dictionary<IProgressive, string>();

	public string indent = "  ";

	protected float chunkRatio;
	public ChunkedProgresses(int chunkSize)
	{
		this.indicators.Clear();
		// chunkSize is the expected number of children, not the number added; e.g. chunkSize 4
		// with two finished children gives Loaded 0.5.
		this.chunkRatio = 1f / chunkSize;
	}

	public virtual float Loaded
	{
		get
		{
			return this.indicators.Sum(c => c.Loaded * this.chunkRatio);
		}
	}
	/// <summary>
	/// Approximately tolerates float rounding in the summed shares.
	/// </summary>
	public bool IsDone { get { return Mathf.Approximately(1f, this.Loaded); } }
	public bool IsLoading { get { return !this.IsDone; } }

	public string Tag
	{
		get {
			if (this.IsDone)
				return string.Empty;

			var loadingIndication = string.Join("\n", this.tags
				.Where(t => t.Key.IsLoading)
				.Select(t => t.Value)
				.ToArray());

			var indicatorTags = this.indicators.Select(i => i.Tag).ToList();
			indicatorTags.RemoveAll(c => string.IsNullOrEmpty(c));

			if (indicatorTags.Count <= 0)
				return loadingIndication;

			// Every line after the first is indented, nesting child status under this level's own
			// tag lines.
			string tagForIndicators = string.Join("\n", indicatorTags.ToArray()).Replace("\n", "\n" + this.indent);
			return string.Format("{0}\n{1}{2}", loadingIndication, this.indent, tagForIndicators);
		}
	}

	public IProgressive Add(IProgressive indicator, string tag = "")
	{
		// Dictionary.Add throws if the same indicator is added twice with a tag.
		if (!string.IsNullOrEmpty(tag))
			this.tags.Add(indicator, tag);

		this.indicators.Add(indicator);
		return indicator;
	}

	public IObservable<float> AsObservable()
	{
		return this.ObserveEveryValueChanged(n => n.Loaded).AsObservable();
	}
}

/*
 * Reports a smoothed copy of the chunked total that chases the real value once per frame until
 * disposed.
 */
using System;
using UnityEngine;
using UniRx;

public class SmoothChunkedProgresses : ChunkedProgresses, IDisposable
{
	private float hypoLoaded;
	private CompositeDisposable disposables = new CompositeDisposable();

	public SmoothChunkedProgresses(int chunkSize)
		: base(chunkSize)
	{

		Observable.IntervalFrame(1, FrameCountType.Update)
			.Subscribe(_ =>
			{
				if (this.hypoLoaded < base.Loaded)
				{
					// The minimum step can overshoot, e.g. 0.50 chasing 0.505 becomes 0.51; Min
					// caps it at 1.
					this.hypoLoaded += Mathf.Clamp(base.Loaded - this.hypoLoaded, 0.01f, 0.03f);
					this.hypoLoaded = Mathf.Min(1f, this.hypoLoaded);
				}
			}).AddTo(this.disposables);
	}

	/// <summary>
	/// Base IsDone and Tag read this override, so they follow the smoothed value.
	/// </summary>
	public override float Loaded
	{
		get
		{
			return this.hypoLoaded;
		}
	}

	public void Dispose()
	{
		this.disposables.Dispose();
	}
}

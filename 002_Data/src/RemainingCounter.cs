/*
 * Counts down to an end time measured in GameTime and reports progress or completion whenever
 * CheckComplete is polled. Completion fires OnCompleted, and later checks return without doing
 * anything.
 */
using UnityEngine;
using UniRx;
using System;

public class RemainingCounter
{
	protected enum State
	{
		Counting,
		Completed
	}

	protected float totalSeconds = 0;
	protected State state = State.Counting;

	public System.Action OnProgress;
	public System.Action OnCompleted;

	public int TotalSeconds{ get { return (int)this.totalSeconds; } }

	protected GameTime? endTime;

	public void Initialize(GameTime endTime, float totalSeconds)
	{
		this.endTime = endTime;
		this.totalSeconds = totalSeconds;
		this.state = State.Counting;
	}

	/// <summary>
	/// Derives the total from the span, so a start of 10:00:00 and an end of 10:05:00 give 300
	/// seconds.
	/// </summary>
	public void Initialize(GameTime startTime, GameTime endTime)
	{
		TimeSpan span    = endTime - startTime;
		this.totalSeconds= (float)span.TotalSeconds;

		this.Initialize(endTime, totalSeconds);
	}

	public void CheckComplete()
	{
		if (this.state == State.Completed) return;

		if (this.RemainSeconds <= 0)
		{
			this.state = State.Completed;
			if (this.OnCompleted != null) this.OnCompleted();
		}
		else
		{
			if (this.OnProgress != null) this.OnProgress();
		}
	}

	public float ProgressRate()
	{
		// With a total of 300 and 75 left, the rate is 0.75; a zero total gives 0 so there is no
		// division by zero.
		return (this.totalSeconds != 0)
			? 1 - ((float)this.RemainSeconds / (float)this.totalSeconds)
			: 0;
	}

	public bool IsCompleted()
	{
		return this.state == State.Completed;
	}

	/// <summary>
	/// Throws until Initialize has set endTime. With 125 seconds left, Minutes is 2 and Seconds is
	/// 5.
	/// </summary>
	public int RemainSeconds
	{
		get { return endTime.Value.SubtractSeconds(GameTime.Now); }
	}

	public int Minutes
	{
		get { return RemainSeconds / 60; }
	}

	public int Seconds
	{
		get { return RemainSeconds % 60; }
	}

	public virtual int CalculateAmountOfCrystal()
	{		
		return CrystalCalculator.ReduceTime(RemainSeconds);
	}

	public void ExecuteShortenTime()
	{
		state = State.Completed;
		if (OnCompleted != null) OnCompleted();
	}
}

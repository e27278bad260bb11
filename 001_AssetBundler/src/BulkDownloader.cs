/*
 * Tracks the progress of many promise-based downloads in one CompoundProgress. In auto mode each
 * added promise raises the total by one under its tag; in preset mode the total is set up front.
 * Each resolved promise increments its tag, and Dispose drops increments still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniPromise;

public abstract class BulkDownloader
{
  private CompositeDisposable disposables;
  private bool autoIncrementCount;

  public BulkDownloader(bool autoIncrement)
  {
    this.disposables = new CompositeDisposable();
    this.Progress = new CompoundProgress();
    this.autoIncrementCount = autoIncrement;
  }

  public BulkDownloader(int presetTotal, IEnumerable < string > tags = null) : this(false)
  {
    this.Progress.AddToTotal(presetTotal, tags);
  }

  public CompoundProgress Progress
  {
    get;
    protected set;
  }

  protected Promise < T > AddToProgress < T >(Promise < T > promise, string tag = "")
  {
    if (this.autoIncrementCount) {
      this.Progress.AddToTotal(1, new string[]{ tag });
    }

    promise.Done(d => this.Progress.Increment(tag)).AddTo(this.disposables);

    return promise;
  }

  public virtual void Dispose()
  {
    this.disposables.Dispose();
  }
}

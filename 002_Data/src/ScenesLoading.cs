/*
 * Drives a loading slider that eases toward a target rate set by callers, with the percentage
 * shown as localized text and an optional tips view. SetRate stores a rounded, clamped target. A
 * coroutine started in Start moves currentRate by a fraction of the remaining gap each frame,
 * capped per frame. OnDisappear resets both rates and the labels so the next use starts from zero.
 */
using UnityEngine;

public class ScenesLoading : TransitionBase
{
	//個数制速度がおそくなるレート
	const float attenuationRate = 0.85f;
	//速度上限
	const float maxSpeed = 0.05f;

    [SerializeField] private UISlider slider;

    [SerializeField] private UILabel description;
    [SerializeField] private GameObject status = null;
    [SerializeField] private UILabel statusLabel = null;

    /// <summary>
    /// Target progress in 0..1, written by SetRate and reset on disappear.
    /// </summary>
    private float targetRate;
    private float currentRate;

	private LoadingTipsView tipsView = null;

    /// <summary>
    /// The threshold sits below 1 because each step covers only part of the remaining gap, so the
    /// rate approaches the target gradually.
    /// </summary>
    public  bool IsLoaded {
        get { return this.currentRate >= 0.999f; }
    }
    public bool IsLoading { 
        get { return !this.IsLoaded; }
    }

    public void SetRate(float rate, string text = "")
    {
		// Rounds to three decimals, then clamps, e.g. 1.2 becomes 1 and 0.12345 becomes 0.123.
		this.targetRate = Mathf.Clamp01((float)System.Math.Round(rate, 3));
        this.statusLabel.text = text;
    }

	public void ShowTips(){
		if (tipsView == null) {
			// The tips view is generated once and kept as a child; later calls only reopen it.
			this.tipsView = SingletonBehaviour<UIManager>.Instance.GenerateUI<LoadingTipsView> ("LoadingTipsView");
			this.AddChild (tipsView, true);
		}
		tipsView.Open ();
	}

	public override void Start()
	{
        base.Start(); 
		this.SetupStatus();
		this.StartCoroutine(this.UpdateRoutine());
	}

	private void UpdateSlider()
	{
        this.slider.value = currentRate;
	}

	private System.Collections.IEnumerator UpdateRoutine()
	{
		while(true)
		{
			if(this.targetRate != this.currentRate){
				float diff = targetRate - currentRate;
				// Each step is 15% of the remaining gap (diff times 1 - 0.85), capped at maxSpeed
				// 0.05. From 0 toward a target of 1 the first step is min(0.15, 0.05) = 0.05. A
				// backward gap gives a negative step, which the cap does not limit.
				float speed = diff - diff * attenuationRate;
                speed = Mathf.Min(speed, ScenesLoading.maxSpeed);
				this.currentRate += speed;
				this.UpdateSlider();
				// The percent format multiplies by 100 with one decimal, and PadLeft(6) keeps the
				// width steady, e.g. "  5.0%".
				string percent = string.Format("{0:0.0%}", this.currentRate);
                this.description.text = Localization.Format("ScenesLoading.LoadingGameData", percent.PadLeft(6));
			}
			yield return null;
		}
	}

    protected override void OnDisappear()
    {
        if (this.tipsView != null)
        {
            this.tipsView.Close(false);
        }

        // With both rates at zero the coroutine stays idle, since it only steps while they differ.
        currentRate = 0f;
        targetRate = 0f;
        UpdateSlider();
        this.description.text = string.Empty;
        this.status.SetActive(false);
        this.statusLabel.text = string.Empty;
        base.OnDisappear();
    }

	private void SetupStatus()
	{
	}


	public void SetText(string str) {}
}

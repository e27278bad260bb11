/*
 * Shows a tooltip for a facility under construction, with two progress bars, the remaining time
 * and the crystal cost to finish early. InitializeRemainingTime works out the amount already built
 * and the per-tick construction power from the facility's builders. After that, each progress
 * event of the shared counter adds that power to the built amount. Update calls ApplyView every
 * frame, which redraws the time label, the progress bar and the crystal cost from the counter. The
 * shorten button opens a yes/no crystal window, and confirming it runs OnExecuteShortenTime.
 */
using System;
using UnityEngine;

public class ConstructingView : ToolTipUI
{
	[SerializeField]
	private UIButton addAvatarButton;

	[SerializeField]
	private UIButton removeAvatarButton;

	[SerializeField] 
	private UISlider progressBar;

	[SerializeField]
	private UISlider hour24Bar;

	[SerializeField]
	private UILabel remainTimeLabel;

	[SerializeField]
	private UILabel diamondAmountLabel;

	/// <summary>
	/// Stays null until Initialize, so ApplyView draws nothing on the frames before that.
	/// </summary>
	private RemainingCounter counter;

	// 建設能力
	private double constructionPower;

	// 以下の２つのバランス
	// 建設に必要な値
	private double sumConstructionValue;
	// 現在の建設量
	private double presentConstructionValue;

	/// <summary>
	/// True when the amount built plus the work still scheduled exceeds the required workload;
	/// UpdateRemainTime uses it to choose between the counter's countdown and a fixed localized
	/// text.
	/// </summary>
	private bool isCanConstructing;

	public Action onAddButtonTap;

	public Action onRemoveButtonTap;

	public Action<int, Action<int, Vector3>> onCrystalUsed;

	protected override void Update ()
	{
		base.Update ();
		ApplyView ();
	}

	public void Initialize (FacilityModel model,
	                        RemainingCounter counter,
	                        Transform target,
						    bool isCannotAvatar,
						    Action<int, Action<int, Vector3>> onDiamondUsed = null)
	{
		base.Initialize(
			target: target,
			offset: new Vector3(0,0,0)
		);

		// The counter must be stored before ApplyView runs, and InitializeRemainingTime both
		// stores it and then calls ApplyView.
		InitializeRemainingTime (model,
		                         counter,
		                         onDiamondUsed);

		if (isCannotAvatar) {
			addAvatarButton.isEnabled = false;
		} else {
			addAvatarButton.isEnabled = true;
		}

		// In the tutorial the add button is hidden whatever isCannotAvatar says.
		if (TutorialManager.Instance.InTutorial) {
			addAvatarButton.gameObject.SetActive(false);
		}
	}

	private void InitializeRemainingTime (FacilityModel model,
	                                      RemainingCounter counter,
	                                      Action<int, Action<int, Vector3>> onCrystalUsed)
	{
		this.counter = counter;
		this.onCrystalUsed = onCrystalUsed;

		constructionPower = 0.0;
		presentConstructionValue = 0.0;
		
		double is5DaysWorkLoad = 0.0;
		foreach (FacilityModel.Builder builder in model.builders) {
			
			GameTime apprenticeTime = GameTime.Now;
			// Every builder works for the same fixed term, four game years counted in seconds.
			double workTerm = Game.Config.GameYear * 4;

			// A builder past its term adds its full output to the built amount but nothing to the
			// scheduled work or the construction power.
			if (apprenticeTime > builder.startAt.AddSeconds(workTerm)) {
				presentConstructionValue += workTerm * builder.velocity;
			} else {
				//完成するまでの秒数
				double afterWorkTerm = (builder.startAt.AddSeconds(workTerm) - apprenticeTime).TotalSeconds;
				// Example: with a 400-second term, a builder of velocity 2 that started 100
				// seconds ago has afterWorkTerm 300 and workedTerm 100. It adds 200 to the built
				// amount, 600 to the scheduled work and 2 to construction power.
				double workedTerm = workTerm - afterWorkTerm;
				// 建設している時間
				double constructingTime = afterWorkTerm;

				presentConstructionValue += builder.velocity * workedTerm;
				is5DaysWorkLoad += builder.velocity * constructingTime;

				this.constructionPower += builder.velocity;
			}
		}

		sumConstructionValue = model.MstFacility.Construction.WorkLoad;
		isCanConstructing = false;
		if (sumConstructionValue < (presentConstructionValue + is5DaysWorkLoad)) {
			isCanConstructing = true;
		}

		ApplyView ();

		// The second bar shows the projected total of built plus scheduled work; it is set once
		// here and ApplyView does not refresh it.
		hour24Bar.value = (float)((presentConstructionValue + is5DaysWorkLoad) / sumConstructionValue);

		// Each progress event adds the summed velocities of the builders still working to the
		// built amount.
		counter.OnProgress += () => UpdateProgress ();
	}

	public void ApplyView ()
	{
		if (counter == null) {
			return;
		}

		// 残り時間テキストを変更
		UpdateRemainTime ();
		// Ratio of built to required workload, recomputed every frame as UpdateProgress raises the
		// built amount.
		progressBar.value = (float)(presentConstructionValue / sumConstructionValue);
		int needCrystal = AmountUseCrystal();
		diamondAmountLabel.text = needCrystal.ToString();
	}

	public override void Close (bool animation)
	{
		base.Close (animation);
	}
	
	private void UpdateProgress()
	{
		presentConstructionValue += constructionPower;
	}
	
	private void UpdateRemainTime ()
	{
		if (isCanConstructing) {
			remainTimeLabel.text = GameTimeHelper.GetTimeText (counter.RemainSeconds, false, false);
		} else {
			remainTimeLabel.text = Localization.Get ("ConstructingView.OverOneDay");
		}
	}
	
	private int AmountUseCrystal()
	{
		return counter.CalculateAmountOfCrystal();
	}

	public void OnAddAvatarButtonTap()
	{
		if (onAddButtonTap != null) {
			onAddButtonTap();
		}
	}

	public void OnRemoveAvatarButtonTap()
	{
		if (onRemoveButtonTap != null) {
			onRemoveButtonTap();
		}
	}
	
	public void OnShortenButtonTap ()
	{
		var window = UseDiamondWindow.GenerateYesNo(Localization.Get("UseDiamondWindow.Shorten.CommonMessage"), counter, string.Empty);
		
		// The crystal cost is read again when the player confirms, not when the window opens.
		window.onUseCrystal = applyMethod => {
			OnExecuteShortenTime (window, AmountUseCrystal(), applyMethod);
		};
	}
	
	public void OnExecuteShortenTime (UseDiamondWindow window,
	                                  int needCrystal,
	                                  Action<int, Vector3> applyMethod)
	{
		if (counter == null) {
			return;
		}

		// When the counter is done or nothing is left to pay, the player sees the completion
		// message and the window's crystal use is cancelled instead of charged.
		if (counter.IsCompleted () || AmountUseCrystal() <= 0) {
			ConfirmWindow.GenerateOK (Localization.Get ("ConstructingView.Shorten.CompletedMessage"), null);
			window.CancelUseCrystal();
			return;
		} else {
			// The owner's handler gets the cost and the apply method before the counter is
			// shortened.
			if (onCrystalUsed != null) {
				onCrystalUsed(needCrystal, applyMethod);
			}

			counter.ExecuteShortenTime();
		}
	}
}

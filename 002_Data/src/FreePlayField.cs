/*
 * Shows a slot machine's free-play and charge controls and keeps them in step with a
 * SlotMachineModel. Initialize stores the model and draws the controls. After that, Update polls
 * CurrentStatus every frame and calls SwitchButton only when the status differs from the cached
 * one. While waiting, it also refreshes the countdown label every frame. CurrentStatus reduces the
 * model's flags to one of four states, and free play takes priority. Button clicks are forwarded
 * to the OnChargeClicked and OnFreePlayClicked delegates that the owner assigns.
 */
using System;
using UnityEngine;
using Model;

public class FreePlayField : MonoBehaviour
{
    /// <summary>
    /// ステータス
    /// </summary>
    enum Status {
        /// <summary>
        /// 待機
        /// </summary>
        Wait,
        /// <summary>
        /// チャージ中
        /// </summary>
        Charge,
        /// <summary>
        /// 遊べる
        /// </summary>
        Play,
        /// <summary>
        /// チャージ終わり
        /// </summary>
        EndOfCharge
    }

    [SerializeField] UILabel waitTimeLabel;
    [SerializeField] UISlider chargedPointSlider;
    [SerializeField] UILabel chargedPointLabel;
    [SerializeField] UIButton freePlayButton;
    /// <summary>
    /// Each button has an enabled and a disabled visual, and only one of the pair is active at a
    /// time.
    /// </summary>
    [SerializeField] GameObject freePlayEnable;
    [SerializeField] GameObject freePlayDisable;
    [SerializeField] UIButton chargeButton;
    [SerializeField] UISprite chargeEnable;
    [SerializeField] UISprite chargeDisable;

    /// <summary>
    /// チャージボタン押下
    /// </summary>
    public Action OnChargeClicked;

    /// <summary>
    /// 無料プレイボタン押下
    /// </summary>
    public Action OnFreePlayClicked;

    /// <summary>
    /// 現在ステータス
    /// </summary>
    Status status;

    /// <summary>
    /// スロットマシーンモデル
    /// </summary>
    SlotMachineModel slotMachineModel;
    
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="model"></param>
    public void Initialize(SlotMachineModel model)
    {
        // Update does nothing while the model is null, so nothing is drawn or polled until
        // Initialize has run.
        slotMachineModel = model;
        SwitchButton(CurrentStatus());
    }

    public bool IsEnable
    {
        set { 
            // Disabling the behaviour also stops Update, so status polling pauses; re-enabling
            // redraws from the model right away instead of waiting for a status change.
            enabled = value;
            if(!value) {
                SetChargeButtonEnable(false);
                SetPlayButtonEnable(false);
            } else {
                SwitchButton(CurrentStatus());
            }
        }
        get { return enabled; }
    }
    
    protected void Update()
    {
        if (slotMachineModel == null) return;

        UpdateButtonStatus();
        // Only the Wait state has a live countdown; in EndOfCharge the label text is set once in
        // SwitchButton and is not overwritten here.
        if (status == Status.Wait) UpdateWaitTimeLabel();
    }

    /// <summary>
    /// ボタンステータスが違っていたら切り替える
    /// </summary>
    void UpdateButtonStatus()
    {
        var currentStatus = CurrentStatus();
        // Comparing with the cached status keeps SwitchButton and its SetActive calls from running
        // every frame.
        if (status == currentStatus) return;
        SwitchButton(currentStatus);
    }

    /// <summary>
    /// チャージボタンの切り替え
    /// </summary>
    void SetChargeButtonEnable(bool enable)
    {
        chargeButton.isEnabled = enable;
        chargeEnable.gameObject.SetActive(enable);
        chargeDisable.gameObject.SetActive(!enable);
    }

    /// <summary>
    /// プレイボタンの切り替え
    /// </summary>
    void SetPlayButtonEnable(bool enable)
    {
        freePlayButton.isEnabled = enable;
        freePlayEnable.SetActive(enable);
        freePlayDisable.SetActive(!enable);
    }

    /// <summary>
    /// ウェイトタイムラベルの活性切替
    /// </summary>
    /// <param name="active"></param>
    void SetWaitTimeLabelActive(bool active)
    {
        waitTimeLabel.gameObject.SetActive(active);
    }

    /// <summary>
    /// チャージスライダーの更新
    /// </summary>
    void UpdateChargeSlider()
    {
        // The float cast avoids integer division; for example 3 of 5 charges gives 0.6, where
        // integer division would give 0. The slider and label are refreshed only from
        // SwitchButton, so a count change that leaves the status unchanged appears at the next
        // state switch.
        chargedPointSlider.value = ((float)slotMachineModel.ChargeCount) / slotMachineModel.Evt.chargeMax;
        chargedPointLabel.text = Localization.Format("SlotMachineView.SlotMachineChargeButton.ChargedPoint", slotMachineModel.ChargeCount, slotMachineModel.Evt.chargeMax);
    }

    /// <summary>
    /// ウェイトタイムラベルの更新
    /// </summary>
    void UpdateWaitTimeLabel()
    {
        int secToday = GameTimeHelper.SubtractSeconds(GameTimeHelper.BeginningOfDay(1), GameTime.Now);
        waitTimeLabel.text = Localization.Format("SlotMachineView.FreePlayField.WaitingTimeMessage", GameTimeHelper.GetTimeText(secToday, false, false));
    }

    /// <summary>
    /// ボタンの切り替え
    /// </summary>
    /// <param name="s"></param>
    void SwitchButton(Status s)
    {
        // The status is stored first so that the next Update compares against the state now shown.
        status = s;
        switch(status)
        {
            // Wait and EndOfCharge show the same disabled charge button with the label visible.
            // They differ only in the label text: a countdown here, and a fixed end message below.
            case Status.Wait:
                freePlayButton.gameObject.SetActive(false);
                chargeButton.gameObject.SetActive(true);
                SetWaitTimeLabelActive(true);
                SetChargeButtonEnable(false);
                break;
            case Status.Charge:
                freePlayButton.gameObject.SetActive(false);
                chargeButton.gameObject.SetActive(true);
                SetWaitTimeLabelActive(false);
                SetChargeButtonEnable(true);
                break;
            case Status.Play:
                freePlayButton.gameObject.SetActive(true);
                chargeButton.gameObject.SetActive(false);
                SetWaitTimeLabelActive(false);
                // The play button's enabled look is set only in this state; in the other states
                // the whole button is hidden.
                SetPlayButtonEnable(true);
                break;
            case Status.EndOfCharge:
                freePlayButton.gameObject.SetActive(false);
                chargeButton.gameObject.SetActive(true);
                SetWaitTimeLabelActive(true);
                SetChargeButtonEnable(false);
                waitTimeLabel.text = Localization.Format("SlotMachineView.FreePlayField.EndOfCharge");
                break;
        }

        UpdateChargeSlider();
    }

    /// <summary>
    /// SlotMachineModelから現ステータスを返す
    /// </summary>
    /// <returns></returns>
    Status CurrentStatus()
    {
        // Free play is checked first, so when the model both allows free play and wants a charge,
        // the play button wins. Otherwise ShouldCharge picks between Charge and Wait, depending on
        // whether charging is possible now, and everything else is EndOfCharge.
        if (slotMachineModel.CanFreePlay) return Status.Play;
        if (slotMachineModel.ShouldCharge) {
            if (slotMachineModel.CanCharge) return Status.Charge;
            return Status.Wait;
        }
        return Status.EndOfCharge;
    }

    /// <summary>
    /// チャージボタンクリック
    /// </summary>
    public void OnCharge()
    {
        OnChargeClicked();
    }

    /// <summary>
    /// 無料プレイボタンクリック
    /// </summary>
    public void OnFreePlay()
    {
        OnFreePlayClicked ();
    }

    /// <summary>
    /// The Effect and Animator components on the same GameObject are both optional; each one is
    /// triggered only if present.
    /// </summary>
    public void ChargeEffectAnimation() {
        var effect = GetComponent<Effect>();
        var animator = GetComponent<Animator>();
        if (effect != null) {
            effect.Show();
        }
        if (animator != null) {
            animator.enabled = true;
        }
    }
}

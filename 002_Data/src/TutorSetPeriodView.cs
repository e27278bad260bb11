/*
 * Lets the player pick how long to hire a tutor: short, middle or long, each with an hour count
 * and a crystal price from the game config. When a free first tutor is available, only the short
 * option is offered; it is labelled free and confirmed with a plain yes/no dialog. Otherwise every
 * option goes through the crystal-spending dialog. Both paths end in OnExecuteRequestTutor, which
 * creates the tutor under a transparent UI lock, applies any crystal cost, closes all UI and
 * assigns the tutor to the nursery.
 */
using UnityEngine;
using System;
using Model;

public class TutorSetPeriodView : BaseUI
{
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private GameObject avatorPos;

    [SerializeField] private UIButton shortHourButton;
    [SerializeField] private UIButton middleHourButton;
    [SerializeField] private UIButton longHourButton;

    [SerializeField] private UILabel shortDiamondLabel;
    [SerializeField] private UILabel middleDiamondLabel;
    [SerializeField] private UILabel longDiamondLabel;

    [SerializeField] private UILabel shortHourLabel;
    [SerializeField] private UILabel middleHourLabel;
    [SerializeField] private UILabel longHourLabel;
    [SerializeField] private GameObject shortDiamondDisable;
    [SerializeField] private GameObject middleDiamondDisable;
    [SerializeField] private GameObject longDiamondDisable;

    private UseDiamondWindow useDiamondWindow;

    private ConfirmWindow confirm;

    private Model.MstTutor mstTutor = null;

    /// <summary>
    /// True while the free first tutor can be used; it decides the labels, which buttons are
    /// enabled, and which path the short button takes.
    /// </summary>
    private bool isFirst = true;


    public void Initialize(Model.MstTutor mstTutor)
    {
        this.mstTutor = mstTutor;
        // Read once here, so later changes to the free flag are not seen until Initialize runs
        // again.
        this.isFirst = TutorModel.CanCalledFreeTutor;
        NGUIAvatarControl avatorControl = AvatarManager.Avatars.GenerateNGUIControl(mstTutor.AvatarModel, this.avatorPos);
        string animationName = AvatarManager.NpcAvatars.GetTeacherAnimationName(mstTutor.AvatarModel.type);
        avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle(animationName));
        avatorControl.transform.localPosition = Vector3.zero;

        this.descriptionLabel.text = mstTutor.Description;

        this.SetLabels(this.isFirst);

		// Paid mode enables middle and long and hides every disabled overlay. Free mode disables
		// middle and long and shows their overlays. The short button's enabled state is left as
		// set in the scene.
		if (!isFirst)
		{
			this.middleHourButton.isEnabled = true;
			this.longHourButton.isEnabled = true;

			this.shortDiamondDisable.SetActive(false);
			this.middleDiamondDisable.SetActive(false);
			this.longDiamondDisable.SetActive(false);
		}
		else
		{
			this.middleHourButton.isEnabled = false;
			this.longHourButton.isEnabled = false;

			this.shortDiamondDisable.SetActive(false);
			this.middleDiamondDisable.SetActive(true);
			this.longDiamondDisable.SetActive(true);
		}

    }

    /// <summary>
    /// Only the short price switches to the free text; the middle and long prices and all hour
    /// labels come straight from the config.
    /// </summary>
    private void SetLabels(bool isFirst)
    {
        var price = Game.Config.TutorPrice;

        if (isFirst)
        {
			this.shortDiamondLabel.text = Localization.Get("TutorSetPeriodView.FirstFree");
        }
        else
        {
            this.shortDiamondLabel.text = price.lowerPrice.ToString();
        }

        this.middleDiamondLabel.text = price.middlePrice.ToString();
        this.longDiamondLabel.text = price.highPrice.ToString();

		this.shortHourLabel.text = Localization.Format("GameTime.Hour", price.lowerHour)
            ;
		this.middleHourLabel.text = Localization.Format("GameTime.Hour", price.middleHour)
            ;
		this.longHourLabel.text = Localization.Format("GameTime.Hour", price.highHour)
            ;
    }

    private void OpenUseDiamondWindow(int hour, int requireCrystal)
    {
        // Guard against stacking dialogs: if the crystal window or the free-confirm dialog exists,
        // nothing opens.
        if (this.useDiamondWindow != null || this.confirm != null)
            return;

		string message = Localization.Format("TutorSetPeriodView.ConfirmMessage.UseCrystalTutorCreate", this.mstTutor.Name);
        this.useDiamondWindow = UseDiamondWindow.GenerateYesNo(message, requireCrystal, string.Empty);
        // The crystal window hands back an apply method, which is passed on so the cost is applied
        // inside the Done callback of TutorModel.Create.
        this.useDiamondWindow.onUseCrystal = applyMethod =>
        {

            this.OnExecuteRequestTutor(hour, requireCrystal, applyMethod);
        };
    }

    private void OnExecuteRequestTutor(int hour, int needCrystal, System.Action<int, Vector3> applyMethod = null)
    {
        // The transparent lock holds the UI during the request, and Done receives the created
        // tutor.
        TutorModel.Create(hour, this.mstTutor.Category).WithLock(UIManager.LockType.Transparent)
            .Done(tutor =>
            {
                // The free path passes no apply method, so no crystal cost is applied; the paid
                // path applies needCrystal.
                if (applyMethod != null)
                    applyMethod(needCrystal, Vector3.zero);

                // All UI is closed before the tutor is assigned to the nursery facility.
                SingletonBehaviour<UIManager>.Instance.CloseAllUI();

                SingletonBehaviour
                    <FacilityManager>
                    .Instance
                        .Nursery
                        .AssignTutor(tutor);
            });
    }


    private void CloseDiamondWindow()
    {
        if (this.useDiamondWindow != null)
            this.useDiamondWindow.Close();
    }

    public void OnShortHourClicked()
    {
        // Same double-dialog guard as OpenUseDiamondWindow, needed here because the free branch
        // creates a ConfirmWindow directly.
        if (this.useDiamondWindow != null || this.confirm != null) return;

        var price = Game.Config.TutorPrice;

        if (!this.isFirst)
        {
            this.OpenUseDiamondWindow(price.lowerHour, price.lowerPrice);
        }
        else
        {
			string message = Localization.Format("TutorSetPeriodView.ConfirmMessage.FreeTutorCreate", this.mstTutor.Name);
            this.confirm = ConfirmWindow.GenerateYesNo(message);

            this.confirm.onOK = c =>
            {
                // Free hire uses the short duration with a crystal count of 0 and no apply method.
                this.OnExecuteRequestTutor(price.lowerHour, 0);
            };
        }
    }

    /// <summary>
    /// Middle and long always go through the crystal dialog; in free mode Initialize disables their
    /// buttons.
    /// </summary>
    public void OnMiddleHourClicked()
    {
        var price = Game.Config.TutorPrice;

        this.OpenUseDiamondWindow(price.middleHour, price.middlePrice);
    }

    public void OnLongHourClicked()
    {
        var price = Game.Config.TutorPrice;

        this.OpenUseDiamondWindow(price.highHour, price.highPrice);
    }
}

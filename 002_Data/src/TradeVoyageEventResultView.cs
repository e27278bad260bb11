/*
 * Result screen shown after a voyage event. Initialize stores the event, shows the captain avatar,
 * sets the title animation, builds result rows, enables the battle log button, picks the event
 * image and starts the sound sequence. Success and fair wind drive most choices: avatar animation,
 * title state, image, sound effect and BGM phase. The delayed BGM subscription is held in
 * bgmObserver so CloseView can cancel it before closing.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;

public class TradeVoyageEventResultView : NavigationUI
{
    [SerializeField]
    private Animator titleAnimator = null;
    [SerializeField]
    private UIGrid resultTextGrid = null;
    [SerializeField]
    private UIAvatarView avatarView = null;
    [SerializeField]
    private Prefab eventResultElement = null;
    [SerializeField]
    private UITextureLoader textureLoader = null;
    [SerializeField]
    private UIButton lostContainerConfirm;
    [SerializeField]
    private UIButton battleLogButton;

    private TradeShipVoyageEventModel voyageEvent;
    private TradeShipModel tradeShip;
    private IDisposable bgmObserver;

    public void Initialize(TradeShipVoyageEventModel voyageEvent)
    {
        this.voyageEvent = voyageEvent;

        tradeShip = Game.User.TradeShip;
        LoadAvatarView();
        SetSprites();
        SetResultTexts();
        
        // The battle log is only available after a pirate event where the positive choice was
        // taken.
        battleLogButton.isEnabled = voyageEvent.IsPirate
            && voyageEvent.IsPositiveSelected;

        // Success with fair wind shows the event image, failed fair wind the fail image, other
        // successes a shared result image, and other failures the event image.
        if (voyageEvent.IsSuccess && voyageEvent.IsFairWind) {
            textureLoader.Load(voyageEvent.EventImagePath, false);
        }
        else if (voyageEvent.IsFairWind) {
            textureLoader.Load (voyageEvent.EventFailImagePath, false);
        }
        else if (voyageEvent.IsSuccess) {
            textureLoader.Load(TradeShipVoyageEventModel.ResultImagePath, false);
        }
        else {
            textureLoader.Load(voyageEvent.EventImagePath, false);
        }
        textureLoader.IsAvailableLoadingIcon = false;
        this.PlaySound ();
    }

    private void PlaySound()
    {
        // 1.2秒後にphase変更(BIとの兼ね合いにより)
        TradeManager.BGM.Stop ();
        // Success and failure sound effects are both played at the same fixed priority.
        if (voyageEvent.IsSuccess) {
            SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_trade_happening_success", 99);
        } else {
            SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_trade_happening_fail", 99);
        }

        // After 1.2 seconds, fair wind or success leaves the happening BGM phase and failure
        // enters it; AddTo ties the subscription to this object's lifetime.
        bgmObserver = Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(1.2))
            .Subscribe(_ => {
                if (voyageEvent.IsFairWind) {
                    TradeManager.BGM.ExitHappning ();
                }
                else if (voyageEvent.IsSuccess) {
                    TradeManager.BGM.ExitHappning ();
                } else {
                    TradeManager.BGM.EnterHappning ();
                }
            }).AddTo(this);
    }

    private void LoadAvatarView()
    {
        avatarView.Load(tradeShip.CaptainAvatar);
        // Success plays the happy animation, anything else the tired one.
        if (voyageEvent.IsSuccess) {
            avatarView.AnimationRequest = AnimationRequest.Avatar.Happy();
        } else {
            avatarView.AnimationRequest = AnimationRequest.Avatar.Tired();
        }

        // Only fair-wind events flip the avatar; otherwise Flip is left as it was.
        if (voyageEvent.IsFairWind) {
            avatarView.Flip = true;
        }
    }

    private void SetSprites()
    {
        // A pirate event with the positive choice gets a victory or defeat title; every other
        // event gets success or fail.
        if (voyageEvent.IsPirate && voyageEvent.IsPositiveSelected) {
            if (voyageEvent.IsSuccess) {
                titleAnimator.SetBool("isVictory", true);
            } else {
                titleAnimator.SetBool("isDefeat", true);
            }
        }
        else if (voyageEvent.IsSuccess) {
            titleAnimator.SetBool("isSuccess", true);
        }
        else {
            titleAnimator.SetBool("isFail", true);
        }
    }

    private void SetResultTexts()
    {
        // Stays disabled unless a lost-container row is added below.
        lostContainerConfirm.isEnabled = false;
        // The event text row is always created first; the other rows follow in the order
        // container, durability, money, fuel, avatars.
        var element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
        element.Initialize(TradeEventResultElement.ResultType.EventText, voyageEvent);

        if (voyageEvent.LostContainerIds.Count > 0) {
            element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
            element.Initialize(TradeEventResultElement.ResultType.ContainerText, voyageEvent);
            lostContainerConfirm.isEnabled = true;
        }

        // A numeric row is added only when its diff is non-zero.
        if (voyageEvent.Diff.Durability != 0) {
            element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
            element.Initialize(TradeEventResultElement.ResultType.Durability, voyageEvent);
        }

        if (voyageEvent.Diff.Money != 0) {
            element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
            element.Initialize(TradeEventResultElement.ResultType.Money, voyageEvent);
        }

        if (voyageEvent.Diff.Fuel != 0) {
            element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
            element.Initialize(TradeEventResultElement.ResultType.Fuel, voyageEvent);
        }

        // One ability row per ship avatar container whose avatar id appears in the diff models.
        if (voyageEvent.AvatarAbilityDiffModels != null) {
            var avatarNames = Game.User.TradeShip.AvatarContainers
                .Where(ac => voyageEvent.AvatarAbilityDiffModels.Exists(d => d.AvatarId == ac.AvatarId))
                .Select(ac => ac.Avatar.name);

            foreach (var avatarName in avatarNames) {
                element = eventResultElement.InstantiateTo<TradeEventResultElement>(resultTextGrid.gameObject.transform);
                element.InitializeForAvatarAbilityUp(avatarName, voyageEvent);
            }
        }
    }

    public void CloseView()
    {
        // Disposing stops a pending BGM phase change if the view closes within 1.2 seconds.
        bgmObserver.Dispose ();
        Close();
    }

    public void OnLostContainerConfirm()
    {
        // Opens an OK-only window listing the containers the ship lost in this event.
        TradeProductContainerConfirmWindow.GenerateOK(Localization.Get("TradeShip.VoyageEvent.LostContainer"), 
            tradeShip.GetLostContainers(voyageEvent.LostContainerIds));
    }

    public void OnBattleLogButton()
    {
        // Presents the battle history window for this event; the button is only enabled for pirate
        // events with the positive choice.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeVoyageBattleHistoryWindow>();
        window.Initialize(voyageEvent);
    }
}

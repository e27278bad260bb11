/*
 * Shows an avatar's four ability rows and, depending on context, a use-item button and a clarify
 * button, then lays out the ability grid and button grid for two, one or no visible buttons.
 * Assigning Avatar stores the model and runs UpdateWidget. UpdateWidget refreshes every label,
 * decides which buttons are visible and then calls ChangeContentsLayout, which reads that
 * visibility back to choose a layout. Both button handlers open windows whose success callbacks
 * call UpdateWidget again, so labels, buttons and layout reflect the changed avatar.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Avatar ウィジェットの能力表示部。
/// </summary>
public class AvatarAbilityWidget : MonoBehaviour
{
    [SerializeField]
    List<AvatarWidgetAbilityLabels> labels;

    [SerializeField]
    UIGrid abilityGrid;

    [SerializeField]
    UIGrid buttonGrid;

    [SerializeField]
    private UIButton useItemButton;

    [SerializeField]
    private UIButton clarifyButton;

    /// <summary>
    /// Each layout has its own inspector-set ability grid position and cell height: multiple,
    /// single and noButton. Button grid positions exist only for the two layouts that show buttons.
    /// </summary>
    [SerializeField]
    private Vector2 multipleAbilityPosition;

    [SerializeField]
    private float multipleAbilityCellHeight;

    [SerializeField]
    private Vector2 singleAbilityPosition;

    [SerializeField]
    private float singleAbilityCellHeight;

    [SerializeField]
    private Vector2 noButtonAbilityPosition;

    [SerializeField]
    private float noButtonAbilityCellHeight;

    [SerializeField]
    private GameObject noButtonAbilityBackground;

    [SerializeField]
    private Vector2 multipleButtonGridPosition;

    [SerializeField]
    private Vector2 singleButtonGridPosition;

    /// <summary>
    /// Read only by CanUseItem, so a change takes effect at the next Avatar assignment or refresh,
    /// not immediately.
    /// </summary>
    [HideInInspector]
    public bool permitUseItem = true;

    /// <summary>
    /// Called after a successful power-up with the item used and the value the window reported. It
    /// may be left null.
    /// </summary>
    public Action<ItemModel, int> OnUsedItem;

    private UsePowerUpItemWindow powerUpWindow;
    private AvatarModel avatarModel;
    /// <summary>
    /// Used only by the NPC branch of OnClarifyButton, as the avatar shown in the comment window.
    /// </summary>
    private AvatarModel clarifyingAvatar;

    /// <summary>
    /// Write-only. Every assignment, even of the same model, rebuilds labels, buttons and layout.
    /// </summary>
    public AvatarModel Avatar
    {
        set
        {
            avatarModel = value;
            UpdateWidget();
        }
    }

	/// <summary>
	/// クラリファイしているアバター
	/// </summary>
	public AvatarModel ClarifyingAvatar
	{
		set
		{
			clarifyingAvatar = value;
		}
	}

    /// <summary>
    /// The button's active state is the only storage for this flag, so ChangeContentsLayout reads
    /// exactly what UpdateWidget last set.
    /// </summary>
    private bool UseItemButtonEnable
    {
        get { return useItemButton.gameObject.activeSelf; }
        set { useItemButton.gameObject.SetActive(value); }
    }

    private bool ClarifyButtonEnable
    {
        get { return clarifyButton.gameObject.activeSelf; }
        set { clarifyButton.gameObject.SetActive(value); }
    }

    private bool CanUseItem()
    {
        // Dereferences avatarModel, so the Avatar setter must have supplied a model. All three
        // conditions must hold: use is permitted, the avatar is not retired, and it is in the
        // user's own avatar collection.
        return permitUseItem && !avatarModel.retired && Game.User.Avatars.ExistsAvatar(avatarModel);
    }

    private void UpdateWidget()
    {
        foreach (var label in labels)
        {
            // Labels are refreshed before button visibility is decided, so they update even when
            // every button ends up hidden.
            label.UpdateAbilityLabel(avatarModel);
        }

        // The tutorial check comes first, so both buttons stay hidden during the tutorial even
        // inside the game scene.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            UseItemButtonEnable = false;
            ClarifyButtonEnable = false;
        }
        else if (IngameController.Instance)
        {
            // Reached only when an IngameController instance exists, which is Unity's implicit
            // bool test on the object. Only this branch repositions the button grid before the
            // layout step, which repositions it again.
            UseItemButtonEnable = CanUseItem();
            ClarifyButtonEnable = avatarModel.CanClarify;
            buttonGrid.Reposition();
        }
        else
        {
            UseItemButtonEnable = false;
            ClarifyButtonEnable = false;
        }

        // Must run last because it reads the button states set just above.
        ChangeContentsLayout();
    }

    // アイテム使用
    public void OnUseItemButton()
    {
        // A new window is presented on every click. The local variable shadows the field of the
        // same name.
        var powerUpWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<UsePowerUpItemWindow>();

        powerUpWindow.Initialize(UsePowerUpItemWindow.ItemType.Skill, avatarModel);
        // The avatar argument is ignored: the widget refreshes its own avatarModel before
        // notifying OnUsedItem.
        powerUpWindow.onPowerUp = (AvatarModel avatar, ItemModel item, int upValue) =>
        {
            UpdateWidget();
            if (OnUsedItem != null)
            {
                OnUsedItem(item, upValue);
            }
        };
    }

    /// <summary>
    /// クラリファイ
    /// </summary>
    public void OnClarifyButton()
    {
        // Dummy avatars are refused with their own message, and no crystals are requested.
        if (avatarModel is DummyAvatarModel)
        {
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
            window.Initialize(avatarModel,
                (avatarModel as DummyAvatarModel).CannotClarifyMessage,
                Localization.Get("AvatarCommentWindow.CannotClarify.Text"),
                AnimationRequest.Avatar.Idle());
        }
        else if (avatarModel is NpcAvatarModel && (avatarModel.id == null))
        {
            // An NPC with a null id cannot be clarified either. The window shows clarifyingAvatar
            // when it is set, otherwise the NPC itself.
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
            window.Initialize(clarifyingAvatar == null ? avatarModel : clarifyingAvatar,
                Localization.Get("AvatarCommentWindow.CannotClarify.Friend"),
                Localization.Get("AvatarCommentWindow.CannotClarify.Text"),
                AnimationRequest.Avatar.Idle());
        }
        else
        {
            // The crystal cost is read once here and captured by the callback, so the confirm
            // window and the charge use the same number.
            int needCrystal = CrystalCalculator.AvatarClarify;
            UseDiamondWindow window = UseDiamondWindow.GenerateYesNo(Localization.Get("AvatarClarify.UseDiamondWindow.Message"), needCrystal, string.Empty);
            // Runs only when the user accepts the crystal dialog. applyMethod receives the cost
            // and a zero position after the server call succeeds.
            window.onUseCrystal = (System.Action<int, Vector3> applyMethod) =>
            {
                // On success the cost is applied before the refresh, so the widget redraws after
                // the crystals are deducted. On conflict, for example too few crystals, an OK
                // dialog shows the message and the crystal window closes. AddTo ties the pending
                // call to this component.
                avatarModel.Clarify(avatarModel.userId).WithLock().Done(_ =>
                {
                    if (applyMethod != null)
                    {
                        applyMethod(needCrystal, Vector3.zero);
                    }

                    UpdateWidget();

                }).Conflict((message) =>
                {
                    // 所有クリスタル不足
                    ConfirmWindow.GenerateOK(message);
                    window.Close();
                })
                .AddTo(this);
            };
        }
    }

    // ボタンレイアウト
    private void ChangeContentsLayout()
    {
        // Example: the item button is visible and the clarify button hidden, so multipleButton is
        // false, singleButton is true, and the single-button layout is used. With both hidden, the
        // no-button layout shows the background and hides the button grid.
        bool multipleButton = UseItemButtonEnable && ClarifyButtonEnable;
        bool singleButton = UseItemButtonEnable || ClarifyButtonEnable;
        if (multipleButton)
        {
            MultipleButtonLayout();
        }
        else if (singleButton)
        {
            SingleButtonLayout();
        }
        else
        {
            NoButtonLayout();
        }
    }

    // 二つボタンがある時のレイアウト
    private void MultipleButtonLayout()
    {
        noButtonAbilityBackground.SetActive(false);

        // The cell height is set before Reposition so the grid re-stacks the rows at the new
        // spacing.
        abilityGrid.cellHeight = this.multipleAbilityCellHeight;
        abilityGrid.gameObject.transform.localPosition = new Vector2(this.multipleAbilityPosition.x, this.multipleAbilityPosition.y);
        abilityGrid.Reposition();

        buttonGrid.gameObject.SetActive(true);
        buttonGrid.gameObject.transform.localPosition = new Vector2(this.multipleButtonGridPosition.x, this.multipleButtonGridPosition.y);
        buttonGrid.Reposition();
    }

    // 一つボタンがある時のレイアウト
    private void SingleButtonLayout()
    {
        noButtonAbilityBackground.SetActive(false);

        abilityGrid.cellHeight = this.singleAbilityCellHeight;
        abilityGrid.gameObject.transform.localPosition = new Vector2(this.singleAbilityPosition.x, this.singleAbilityPosition.y);
        abilityGrid.Reposition();

        buttonGrid.gameObject.SetActive(true);
        buttonGrid.gameObject.transform.localPosition = new Vector2(this.singleButtonGridPosition.x, this.singleButtonGridPosition.y);
        buttonGrid.Reposition();
    }

    // ボタンがない時のレイアウト
    private void NoButtonLayout()
    {
        noButtonAbilityBackground.SetActive(true);

        abilityGrid.cellHeight = this.noButtonAbilityCellHeight;
        abilityGrid.gameObject.transform.localPosition = new Vector2(this.noButtonAbilityPosition.x, this.noButtonAbilityPosition.y);
        abilityGrid.Reposition();

        // The button grid is deactivated rather than moved. The other two layouts reactivate it.
        buttonGrid.gameObject.SetActive(false);
    }

}

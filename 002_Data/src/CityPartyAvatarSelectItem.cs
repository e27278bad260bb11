/*
 * Shows one avatar as a row in the city-party picker. Initialize stores the container and the two
 * callbacks, creates the avatar panel on the first call, sets the selection and joined markers,
 * and then calls UpdateView to fill the row from the user's data. UpdateView shows the party price
 * by default. When the current party reports a blocking state for the avatar, it plays a matching
 * animation and shows a caution in place of the price. Selection and Join read and write the
 * active state of their marker objects, so the row keeps no separate flag. OnSelect and OnDetail
 * pass the row itself back to its owner.
 */
using System;
using UnityEngine;

public class CityPartyAvatarSelectItem : MonoBehaviour
{
    [SerializeField]
    private Transform avatarPanelRoot;
    [SerializeField]
    private Prefab avatarPanelPrefab;
    [SerializeField]
    private UIAvatarNameView nameView;
    [SerializeField]
    private GameObject selection;
    [SerializeField]
    private NGUIAvatarIcon overlayView;
    [SerializeField]
    private GameObject priceContent;
    [SerializeField]
    private UILabel priceLable;
    [SerializeField]
    private GameObject cautionContent;
    [SerializeField]
    private UILabel cautionLabel;
    [SerializeField]
    private GameObject joinView;
    [SerializeField]
    private GameObject captainIcon;
    [SerializeField]
    private GameObject marriedIcon;

    private TradeShipAvatarContainerModel container;
    private Action<CityPartyAvatarSelectItem> onSelect;
    private Action<CityPartyAvatarSelectItem> onDetail;
    private AvatarPanel avatarPanel;

    public TradeShipAvatarContainerModel Container { get { return container; } }

    public void Initialize(TradeShipAvatarContainerModel container, bool selected, bool joined, Action<CityPartyAvatarSelectItem> onSelect, Action<CityPartyAvatarSelectItem> onDetail)
    {
        this.container = container;

        // The owning view calls Initialize again each time the scroll view reuses this row, so the
        // panel is instantiated only once and reused after that.
        if (avatarPanel == null)
        {
            avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
            avatarPanel.Option = AvatarPanel.IconOption.None;
        }

        this.onSelect = onSelect;
        this.onDetail = onDetail;
        Selection = selected;
        Join = joined;

        // Runs last, because it needs avatarPanel, which is created above.
        UpdateView();
    }

    public bool Selection
    {
        // The marker's own active state is the value, so hiding the marker object clears the
        // selection too.
        get { return selection.activeSelf; }
        set { selection.SetActive(value); }
    }

    public bool Join
    {
        get { return joinView.activeSelf; }
        set { joinView.SetActive(value); }
    }

    /// <summary>
    /// Flips only the marker and does not notify the owner, unlike OnSelect.
    /// </summary>
    public void OnSetActiveSelection()
    {
        Selection = !selection.activeSelf;
    }

    public void OnSelect()
    {
        onSelect(this);
    }

    public void OnDetail()
    {
        onDetail(this);
    }

    private void UpdateView()
    {
        // The avatar model is looked up by the container's AvatarId on every refresh rather than
        // kept from an earlier call.
        var avatarModel = Game.User.Avatars.Find(a => a.id == container.AvatarId);
        var cityPartyModel = Game.User.TradeShip.CurrentCityParty;
        var price = Game.User.TradeShip.CurrentCity.MstCity.CalcPartyPrice(avatarModel);

        avatarPanel.Initialize(avatarModel);
        nameView.Initialize(avatarModel);
        captainIcon.SetActive(container.IsCaptain);
        marriedIcon.SetActive(avatarModel.IsMarried);
        // The overlay is bound to the same control that the state animations below are played on.
        overlayView.SetNGUIAvatar(avatarPanel.Control);

        priceLable.text = price.ToString();
        // The price is shown by default, which also resets a reused row that last showed a
        // caution; only a state that sets a message switches back to the caution.
        cautionContent.SetActive(false);
        priceContent.SetActive(true);
        string cautionMessage = string.Empty;
        var avatarState = cityPartyModel.GetAvatarState(avatarModel);

        switch (avatarState)
        {
            case CityPartyModel.AvatarState.Married:
                avatarPanel.Control.ChangeAnimation(AnimationRequest.Avatar.Unskillful());
                cautionMessage = Localization.Get("TradeShip.CityParty.AvatarSelect.ItemLabel.Married");
                break;
            case CityPartyModel.AvatarState.Participated:
                avatarPanel.Control.ChangeAnimation(AnimationRequest.Avatar.Tired());
                cautionMessage = Localization.Get("TradeShip.CityParty.AvatarSelect.ItemLabel.Participated");
                break;
            case CityPartyModel.AvatarState.DressCodeNotEnough:
                avatarPanel.Control.ChangeAnimation(AnimationRequest.Avatar.Tired());
                cautionMessage = Localization.Get("TradeShip.CityParty.AvatarSelect.ItemLabel.DressCodeNotEnough");
                break;
            // Both age states share the AgeOverLimit caution text on the row.
            case CityPartyModel.AvatarState.AgeNotReach:
            case CityPartyModel.AvatarState.AgeOverLimit:
                avatarPanel.Control.ChangeAnimation(AnimationRequest.Avatar.Tired());
                cautionMessage = Localization.Get("TradeShip.CityParty.AvatarSelect.ItemLabel.AgeOverLimit");
                break;
            // None, and any state not listed, leaves the message empty, so the price stays
            // visible.
            default:
                break;
        }

        if (!string.IsNullOrEmpty(cautionMessage))
        {
            cautionContent.SetActive(true);
            priceContent.SetActive(false);
            cautionLabel.text = cautionMessage;
        }
    }
}

/*
 * One row of the family list, showing an avatar's relationship to a reference avatar, its name,
 * age, sex icon and rendered model, plus a button naming the owning family when applicable. If
 * Start runs before Initialize has supplied an avatar, the row shows a loading icon with its
 * button disabled, and Initialize removes that placeholder once data arrives; FamilyListWindow
 * relies on this for avatars fetched from the API. Taps are reported through onTap with the row
 * and its avatar.
 */
using System;
using UnityEngine;
using UniRx;

public class FamilyListItem : MonoBehaviour
{
    [SerializeField] private GameObject  contents;
    [SerializeField] private UIButton    button;
    [SerializeField] private UILabel     relationshipLabel;
    [SerializeField] private UILabel     avatarNameLabel;
    [SerializeField] private UILabel     avatarAgeLabel;
    [SerializeField] private GameObject  avatarMaleIcon;
    [SerializeField] private GameObject  avatarFemaleIcon;
    [SerializeField] private UIAvatarView avatarView;
    [SerializeField] private UISprite    selectedSprite;
    [SerializeField] private NGUIAvatarIcon avatarIcon;
    [SerializeField] private GameObject ownerButtonObject;
    [SerializeField] private UILabel    ownerButtonLabel;
    [SerializeField] private GameObject obIcon;
    
    LoadingIcon loading = null;
    
    public Action<FamilyListItem, AvatarModel> onTap;

    AvatarModel avatar;
    // 左のアバター
    AvatarModel perspectiveAvatar;
    
    /// <summary>
    /// The placeholder appears only when no avatar is set yet; a row initialized before Start skips
    /// it.
    /// </summary>
    void Start()
    {
        if (avatar == null)
        {
            contents.SetActive(false);
            button.isEnabled = false;
            loading = LoadingIcon.InstantiateTo(this.gameObject);
        }
    }
    
    public void Initialize(AvatarModel avatar, AvatarModel perspectiveAvatar)
    {
        this.avatar = avatar;
        this.perspectiveAvatar = perspectiveAvatar;

        // Destroys the placeholder if Start created one; contents and button are enabled either
        // way.
        if (loading != null)
        {
            GameObject.Destroy(loading.gameObject);
        }
        contents.SetActive(true);
        button.isEnabled = true;
        
        UpdateView();
    }
    
    void UpdateView()
    {
        // 左のアバターから見た右のアバターの続柄
        this.relationshipLabel.text  = AvatarDecorator.FamilyRelationBetweenText(this.perspectiveAvatar, this.avatar);
        this.avatarNameLabel.text    = this.avatar.name;
        this.avatarAgeLabel.text     = AvatarDecorator.AgeText(this.avatar);
        this.avatarMaleIcon.SetActive(this.avatar.IsMale);
        this.avatarFemaleIcon.SetActive(this.avatar.IsFemale);

        this.SetUIAvatar(avatar);

        this.SetOwnerButtonView ();
        avatarIcon.SetNGUIAvatar (this.avatarView.Control);
    }

    void SetUIAvatar (AvatarModel model)
    {
        this.avatarView.Load(model);
        this.avatarView.Control.SyncAnimation(model);

        // 旅立ちで引退中だったらアイコンを表示
        if (avatar.retired) {
            obIcon.SetActive(true);
        }
    }
    
    public void OnTap()
    {
        if (this.onTap != null) {
            this.onTap(this, this.avatar);
        }
    }
    
    /// <summary>
    /// Selection state is the selected sprite's active flag.
    /// </summary>
    public bool Selected
    {
        get
        {
            return selectedSprite.gameObject.activeSelf;
        }
        
        set
        {
            selectedSprite.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// At home the owner button shows for foreign-origin avatars with a family id; elsewhere only
    /// when the family id equals the current user's id. The owner's profile is then requested, and
    /// on arrival the label is set and click handlers are cleared before one is added, so repeated
    /// calls leave a single handler.
    /// </summary>
    private void SetOwnerButtonView ()
    {
        bool isActive;

        if (SceneContext.IsHome) {
            isActive = avatar.origin == AvatarModel.Origin.Foreign && avatar.familyId != null;
        } else {
            isActive = avatar.familyId == Game.User.Id && avatar.familyId != null;
        }

        if (isActive) {
            this.ownerButtonObject.SetActive(true);
            // The pending request is tied to this component with AddTo.
            NeighborUserModel.PlayerInfo(avatar.familyId.Value)
            .Done(owner => {
                this.ownerButtonLabel.text = UserDecorator.FamilyName(owner);
                this.ownerButtonObject.GetComponent<UIButton>().onClick.Clear();
                this.ownerButtonObject.GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OwnerButtonClickEvent(owner)));
            })
            .AddTo(this);

        } else {
            this.ownerButtonObject.SetActive(false);
        }
    }

    /// <summary>
    /// Captures the owner so a click opens an OwnerInfoWindow for that profile.
    /// </summary>
    private EventDelegate.Callback OwnerButtonClickEvent (UserProfileModel owner)
    {
        return () => {
            OwnerInfoWindow window = UIManager.Instance.PresentUI<OwnerInfoWindow>("OwnerInfoWindow");
            window.Initialize(owner);
        };
    }
}

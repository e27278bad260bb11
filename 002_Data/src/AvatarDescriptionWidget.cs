/*
 * Fills a description panel for one avatar: the owner's name or an owner button, the graduation
 * university, the friend relationship, the last access time, an optional situation row and a dress
 * code tag. Callers first set mode flags with SetOwner, SetNeigbor, ShowFamily, ShowOwnerButton
 * and the rest. Initialize then stores the avatar and runs UpdateView, which calls each Setup
 * method and repositions the grid. Show methods called after Initialize refresh only their own
 * part. ShowDressCode and HideDressCode only store a flag that is read on the next UpdateView. The
 * Owner property picks the visited neighbor's profile or the avatar owner's profile, depending on
 * isNeigbor.
 */
using UnityEngine;
using System;
using UniRx;
using UniPromise;
using Model;
using Tutorial;

/// <summary>
/// アバター説明文の共通ウィジェット
/// </summary>
public class AvatarDescriptionWidget : MonoBehaviour
{
    [SerializeField]
    UILabel ownerNameLabel;
    [SerializeField]
    UILabel ownerButtonLabel;
    [SerializeField]
    UILabel graduationUniversityLabel;
    [SerializeField]
    UILabel lastAccessedAt;
    [SerializeField]
    UILabel generatePositionSubjectLabel;
    [SerializeField]
    UILabel generatePositionLabel;
    [SerializeField]
    UILabel npcRelationshipLabel;
    [SerializeField]
    UILabel dressCodeLabel;
    [SerializeField]
    UILabel relationBothLabel;
    [SerializeField]
    UILabel relationFriendLabel;

    [SerializeField]
    UIButton ownerButton;
    [SerializeField]
    UIButton familyButton;

    [SerializeField]
    GameObject ownerObject;
    [SerializeField]
    GameObject graduationUniversityObject;
    [SerializeField]
    GameObject topIcon;
    [SerializeField]
    GameObject relationObject;
    [SerializeField]
    GameObject relationBothObject;
    [SerializeField]
    GameObject relationFriendObject;
    [SerializeField]
    GameObject lastAccessedAtObj;
    [SerializeField]
    GameObject generatePositionObject;
    [SerializeField]
    GameObject npcRelationshipObject;
    [SerializeField]
    GameObject dressCodeObject;

    [SerializeField]
    UIGrid grid;
    [SerializeField]
    UISprite background;

    /// <summary>
    /// Set only by Initialize and read by every Setup method, so ShowOwnerButton, ShowRelationship
    /// and AddGeneratePosition expect Initialize to have run first.
    /// </summary>
    private AvatarModel avatar;

    /// <summary>
    /// アバターの持ち主プロフィール
    /// </summary>
    UserProfileModel Owner
    {
        get
        {
            // SetNeigbor turns this on and SetOwner turns it off, so whichever of the two ran last
            // decides which profile is returned.
            if (isNeigbor)
            {
                return neigborOwner;
            }
            return this.owner;
        }
    }

    /// <summary>
    /// アバターの持ち主プロフィール
    /// </summary>
    UserProfileModel owner;
    /// <summary>
    /// 訪問中の隣人マイハウスの持ち主
    /// </summary>
    UserProfileModel neigborOwner;

    /// <summary>
    /// 隣人のマイハウスを見ているか
    /// </summary>
    private bool isNeigbor;
    /// <summary>
    /// 持ち主ボタンを表示を表示するか
    /// </summary>
    private bool isShowOwnerButton;
    /// <summary>
    /// 家族ボタンを表示するか
    /// </summary>
    private bool isShowFamily;
    /// <summary>
    /// 友人関係を表示するか
    /// </summary>
    private bool isShowRelationship;
    /// <summary>
    /// 最終アクセス日時を表示するか
    /// </summary>
    private bool isShowLastAccessedAt;
    /// <summary>
    /// 持ち主が設定されているかどうか
    /// </summary>
    private bool isOwnerSet;
    /// <summary>
    /// ドレスコードタグを表示するかどうか
    /// </summary>
    private bool isDressCode;

    /// <summary>
    /// 家族ボタンを押した処理
    /// </summary>
    public Action<AvatarModel> OpenFamilyWindow;

    /// <summary>
    /// ウィジットの初期化処理
    /// </summary>
    /// <param name="avatar">アバターのモデル</param>
    public void Initialize(AvatarModel avatar)
    {
        this.avatar = avatar;
        // A profile passed to SetOwner beforehand is kept; otherwise the avatar's own profile is
        // used, falling back to the player's profile when the avatar has none.
        if (!isOwnerSet)
        {
            owner = (avatar.UserProfile != null) ? avatar.UserProfile : Game.User.AsPlayer();
        }

        // Every part of the panel is redrawn from the current flags, so flags set before
        // Initialize take effect here.
        UpdateView();
    }

    /// <summary>
    /// アバターをクリックした先のウィンドウのオーナーをセットする
    /// </summary>
    /// <param name="owner">クリックした先のオーナー</param>
    public void SetOwner(UserProfileModel owner)
    {
        // Clearing isNeigbor makes Owner return this profile even if SetNeigbor ran earlier, and
        // isOwnerSet stops a later Initialize from overwriting it.
        isNeigbor = false;
        isOwnerSet = true;
        this.owner = owner;
    }

    /// <summary>
    /// アバターをクリックした先のウィンドウのオーナーをセットする
    /// 訪問中のマイハウスのオーナー用
    /// </summary>
    /// <param name="neigbor">クリックした先のオーナー</param>
    public void SetNeigbor(UserProfileModel neigbor)
    {
        // owner and isOwnerSet are left untouched, so Initialize still fills owner, and the last
        // access row keeps reading that field rather than the neighbor.
        isNeigbor = true;
        neigborOwner = neigbor;
    }
    
    /// <summary>
    /// 家族ボタンを表示する
    /// </summary>
    /// <param name="action">家族ボタンを押した時の処理</param>
    public void ShowFamily(Action<AvatarModel> action = null)
    {
        // Passing null keeps any handler assigned earlier, so OnFamilyButton still works.
        if (action != null)
        {
            OpenFamilyWindow = action;
        }
        isShowFamily = true;
        // Shown at once, but SetupOwnerWidget hides it again for NPC and dummy avatars whatever
        // this flag says.
        familyButton.gameObject.SetActive(isShowFamily);
    }

    public void HideFamily()
    {
        isShowFamily = false;
        familyButton.gameObject.SetActive(isShowFamily); 
    }

    /// <summary>
    /// 相手との恋愛関係を表示する
    /// </summary>
    public void ShowRelationship()
    {
        // The flag persists, so every later UpdateView keeps the relationship row in step.
        isShowRelationship = true;
        SetupRelationshipWidget();
    }

    /// <summary>
    /// ログイン最終日時を表示する
    /// </summary>
    public void ShowLastAccesedAt()
    {
        isShowLastAccessedAt = true;
        SetupLastAccessedAtWidget();
    }

    /// <summary>
    /// 発生状況のウィジットを表示する
    /// </summary>
    /// <param name="subject">見出し</param>
    /// <param name="value">内容</param>
    public void AddGeneratePosition(string subject,string value)
    {
        // No method here hides this row again once shown; UpdateView runs so the grid makes room
        // for it.
        generatePositionObject.gameObject.SetActive(true);
        generatePositionSubjectLabel.text = subject;
        generatePositionLabel.text = value;
        UpdateView();
    }

    /// <summary>
    /// 持ち主の名前を持ち主ボタンのラベルに付与する
    /// </summary>
    public void ShowOwnerButton()
    {
        // Switches ShowOwnerNameWidget to its first branch, which can show a button for any avatar
        // whose family is not the player.
        isShowOwnerButton = true;
        SetupOwnerWidget();
    }

    public void ShowDressCode()
    {
        // Takes effect only on the next UpdateView, and only when SceneContext.IsHome is true.
        isDressCode = true;
    }

    public void HideDressCode()
    {
        isDressCode = false;
    }

    /// <summary>
    /// ウィジットの表示を更新する
    /// </summary>
    private void UpdateView()
    {
        // SetupOwnerWidget may start an asynchronous lookup that calls SetupRelationshipWidget
        // again when it resolves, after this pass has finished.
        SetupOwnerWidget();
        SetupUniversityWidget();
        SetupRelationshipWidget();
        SetupLastAccessedAtWidget();
        // Outside home the dress code row is not touched, so it keeps whatever active state it had
        // before.
        if (SceneContext.IsHome)
        {
            SetupDressCode();
        }
        // Repositioning runs last, after all rows have been turned on or off, so the layout
        // follows the final set of visible rows.
        grid.repositionNow = true;
        grid.Reposition();
    }

    /// <summary>
    /// 持ち主ウィジットを表示する
    /// </summary>
    private void SetupOwnerWidget()
    {
        // NPC avatars show their relationship text instead of an owner. Dummy avatars show
        // neither. All other avatars get the owner row.
        if (avatar as NpcAvatarModel != null)
        {
            ownerObject.SetActive(false);
            familyButton.gameObject.SetActive(false);
            npcRelationshipObject.gameObject.SetActive(true);
            npcRelationshipLabel.text = BringFriendDecorator.GetRelationshipString((avatar as NpcAvatarModel).relationship);
        }
        else if (avatar as DummyAvatarModel != null)
        {
            ownerObject.SetActive(false);
            npcRelationshipObject.gameObject.SetActive(false);
            familyButton.gameObject.SetActive(false);
        }
        else
        {
            ownerObject.SetActive(true);
            npcRelationshipObject.gameObject.SetActive(false);
            // Only regular avatars can show the family button, and only while isShowFamily is set.
            familyButton.gameObject.SetActive(isShowFamily);
            ShowOwnerNameWidget();
        }
    }

    /// <summary>
    /// 同窓ウィジットを表示する
    /// </summary>
    private void SetupUniversityWidget()
    {
        // Counts as graduated only when a degree exists and its state is Received; otherwise the
        // row is hidden and the label and top icon keep their old values.
        bool graduated = (avatar.universityDegree != null) && avatar.universityDegree.state == UniversityDegreeModel.State.Received;
        graduationUniversityObject.SetActive(graduated);
        if (graduated)
        {
            var university = MstUniversity.FindByID(avatar.universityDegree.mstUniversityId);
            // If no university is found for the id, the row is still shown but the label keeps its
            // previous text.
            if (university != null)
            {
                graduationUniversityLabel.text = Localization.Format("Common.Avatar.GraduateUniversity", university.FullName);
            }
            topIcon.SetActive(avatar.universityDegree.IsTop);
        }
    }

    /// <summary>
    /// 恋人ウィジットを表示する
    /// </summary>
    private void SetupRelationshipWidget()
    {
        // Done before the early return, so clearing the flag always hides the row.
        relationObject.SetActive(isShowRelationship);

        if (!isShowRelationship)
        {
            return;
        }

        // The mutual case is tested before the one-way case, so a mutual friend shows only the
        // both-way row.
        if (Owner.IsBothFriend)
        {
            relationBothObject.SetActive(true);
            relationFriendObject.SetActive(false);
            relationBothLabel.text = UserDecorator.FriendRelationshipText(Owner);
        }
        else if (Owner.IsFriend)
        {
            relationBothObject.SetActive(false);
            relationFriendObject.SetActive(true);
            relationFriendLabel.text = UserDecorator.FriendRelationshipText(Owner);
        }
        else
        {
            // Only the parent is hidden; the two child rows keep the states they had from an
            // earlier call.
            relationObject.SetActive(false);
        }
    }

    /// <summary>
    /// ログイン最終日時ウィジットを表示する
    /// </summary>
    private void SetupLastAccessedAtWidget()
    {
        // The text is set even while the row is hidden, and it reads the owner field rather than
        // Owner, so neighbor mode still shows the avatar owner's access time.
        lastAccessedAtObj.SetActive(isShowLastAccessedAt);
        lastAccessedAt.text = UserDecorator.LastAccessedAtText(owner);
    }

    /// <summary>
    /// 持ち主ボタンのクリックイベントを取得する
    /// </summary>
    /// <param name="owner">持ち主のインスタンス</param>
    /// <returns>EventDelegate.Callbackのメソッド</returns>
    private EventDelegate.Callback OwnerButtonClickEvent(UserProfileModel owner)
    {
        // The returned callback captures the profile it was given, so each button press opens the
        // owner window for that profile, not for a later one.
        return () => {
            var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<OwnerInfoWindow>();
            ui.Initialize(owner);
        };
    }

    public void OnFamilyButton()
    {
        // Does nothing when no handler was given to ShowFamily or assigned directly.
        if (OpenFamilyWindow != null)
        {
            OpenFamilyWindow(avatar);
        }
    }

    private void ShowOwnerNameWidget()
    {
        // Three cases decide the button. With the owner button on, any family other than the
        // player's gets it. In a neighbor's house, the player's own avatar gets it when the family
        // button is allowed. Otherwise, a foreign avatar with a family gets it when the family
        // button is allowed.
        bool isButton = false;
        if (isShowOwnerButton)
        {
            // 持ち主ボタンを出して良い場面は自分以外のユーザの場合
            // ハウスの持ち主とアバターの持ち主が異なる場合
            isButton = avatar.familyId != null && avatar.familyId != Game.User.Id;
        }
        else if (isNeigbor)
        {
            // 隣人のマイハウスで、アバターの持ち主が自分の場合
            isButton = avatar.familyId == Game.User.Id && avatar.familyId != null && isShowFamily;
        }
        else
        {
            // 持ち主がいる かつ 外部 かつ 家族ボタンが出せる場合
            isButton = (avatar.familyId != null && avatar.origin == AvatarModel.Origin.Foreign && isShowFamily);
        }

        if (isButton)
        {
            // 持ち主ボタン
            ownerNameLabel.gameObject.SetActive(false);
            ownerButton.gameObject.SetActive(true);
            // Cleared so a name left from an earlier avatar is not shown while the lookup runs.
            ownerButtonLabel.text = string.Empty;
            // Every branch that sets isButton requires familyId to be non-null, so .Value here has
            // a value; the label and the click handler are filled only when the lookup resolves.
            NeighborUserModel.PlayerInfo(avatar.familyId.Value).Done((UserProfileModel owner) =>
            {
                // 親の名前
                ownerButtonLabel.text = UserDecorator.FamilyName(owner);
                // ボタンイベント
                ownerButton.GetComponent<UIButton>().onClick.Clear();
                // Clearing before adding keeps repeated calls from stacking several handlers on
                // the button.
                ownerButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(OwnerButtonClickEvent(owner)));
                // Runs the relationship row again once the owner lookup has resolved.
                SetupRelationshipWidget();
            }).AddTo(this);
        }
        else
        {
            // 持ち主名のウィジット
            ownerNameLabel.gameObject.SetActive(true);
            // Uses Owner, so in neighbor mode the name shown is the visited house's owner.
            ownerNameLabel.text = UserDecorator.FamilyName(Owner);
            ownerButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ドレスコードのウィジットを表示する
    /// </summary>
    private void SetupDressCode()
    {
        dressCodeObject.SetActive(isDressCode);
        // The tag text is the rarity of the costume's master data, written even when the tag is
        // hidden.
        dressCodeLabel.text = avatar.costume.Mst.Rarity.ToString();
    }
}

/*
 * Shows one avatar's nine skill levels as a grid of elements, optionally paired with family skill
 * values from FamilySkillCalculator, under a header that tells whether the avatar and the family
 * belong to the current user. Initialize must run first: it records the force and disable flags,
 * builds the family calculator unless family display is disabled, and creates the elements once.
 * Setting Avatar or calling Refresh then goes through UpdateWidget, which sets the header labels
 * and icons and pushes the levels into each element.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アバターのスキル表示Widget.
/// </summary>
public class AvatarSkillWidget : MonoBehaviour {
    [SerializeField] private UILabel titleLabel;	// 下部タイトルラベル
    [SerializeField] private UILabel familyTitleLabel;	// 下部家族タイトルラベル
    [SerializeField] private GameObject icon;	// 自分のタイトル横のアイコン
    [SerializeField] private GameObject otherIcon;	// 他人のタイトル横のアイコン
    [SerializeField] private GameObject familyIcon;	// 家族のタイトル横のアイコン
    [SerializeField] private GameObject familyOtherIcon; // 家族他人のタイトル横のアイコン
    [SerializeField] private Prefab elementPrefab;		// スキル要素のプレファブ
    [SerializeField] private UIGrid elementGrid;		// SkillListをリポジショニングするグリッドコンポーネント
    [SerializeField] private GameObject familyDescription;	// 家族Descriptionのコンテナ
    [SerializeField] private UIGrid descriptionGrid;	// Descriptionをリポジショニングするグリッドコンポーネント

    private AvatarModel avatar;
    private List<AvatarSkillElement> elements;
    /// <summary>
    /// This is a reference comparison against Game.User.Avatars, so it is false whenever the empty
    /// fallback collection was chosen.
    /// </summary>
    private bool familyOwn;           // 家族が自分のアバター？
    private FamilySkillCalculator familySkills;
    private bool forceOwnFamily;      // イベントとかで、強制的に自分の家族のものを使う
    private bool disableFamily;      // イベントとかで、家族を非表示

    // 初期化処理
    // forceOwnFamily = 強制的に自分の家族のものを使う
    public void Initialize(bool forceOwnFamily, bool disableFamily) {
        this.forceOwnFamily = forceOwnFamily;
        this.disableFamily = disableFamily;
        if(!this.disableFamily) {
            InitializeFamilySkills();
        }

        if(elements == null) CreateSkillElements();
    }

    /// <summary>
    /// Chooses the family source in priority order: the user's own avatars when forced, else the
    /// ingame controller's user when a controller exists, else a new empty collection.
    /// </summary>
    private void InitializeFamilySkills() {
        // 家族関連
        AvatarCollection fams = null;
        if(forceOwnFamily) {
            fams = Game.User.Avatars;
        } else if(IngameController.Instance) {
            fams = IngameController.Instance.User.Avatars;
        } else {
            fams = new AvatarCollection();
        }
        familySkills = new FamilySkillCalculator(fams);
        familyOwn = (fams == Game.User.Avatars);
    }

    // 表示アバターを設定
    public AvatarModel Avatar {
        // Assigning redraws at once, so Initialize must have created the elements before the first
        // assignment, because SetSkillElement iterates that list.
        set {
            avatar = value;
            UpdateWidget();
        }
    }

    // スキルを再更新して更新する
    public void Refresh() {
        if(!this.disableFamily) {
            InitializeFamilySkills();
        }
        UpdateWidget();
    }

    private void UpdateWidget() {
        // Ownership of the avatar is checked against the current user's collection, independently
        // of which family source was chosen.
        bool avatarOwn = Game.User.Avatars.ExistsAvatar(avatar);        // 自分のアバターかどうか
        SetDescription(avatarOwn);
        SetSkillElement(avatar, avatarOwn);
    }

    // Descriptionの設定
    private void SetDescription(bool avatarOwn) {
        titleLabel.text = avatarOwn ? Localization.Get("AvatarSkillWidget.My") : Localization.Get("AvatarSkillWidget.Other");
        icon.SetActive(avatarOwn);
        otherIcon.SetActive(!avatarOwn);

        // When family display is disabled, the whole family header is hidden and familyOwn is not
        // consulted.
        if(this.disableFamily) {
            familyDescription.gameObject.SetActive(false);
        } else {
            familyDescription.gameObject.SetActive(true);
            familyIcon.SetActive(familyOwn);
            familyOtherIcon.SetActive(!familyOwn);
            familyTitleLabel.text = familyOwn ?  Localization.Get("AvatarSkillWidget.MyFamily") : Localization.Get("AvatarSkillWidget.OtherFamily");
        }
        // Repositioning after toggling visibility lets the grid close the gap left by a hidden
        // family block.
        descriptionGrid.Reposition();
    }

    // SkillElementの設定
    private void SetSkillElement(AvatarModel avatar, bool avatarOwn) {
        // Index i is cast to Skill.Type i + 1 below, so this order fixes the mapping; for example
        // FarmingLevel at index 0 becomes type 1 and FishingLevel at index 1 becomes type 2.
        int[] levels = new int[] {
            avatar.skill.FarmingLevel,
            avatar.skill.FishingLevel,
            avatar.skill.HuntingLevel,
            avatar.skill.MiningLevel,
            avatar.skill.SmithingLevel,
            avatar.skill.CookingLevel,
            avatar.skill.TailoringLevel,
            avatar.skill.TalkingLevel,
            avatar.skill.VoyagingLevel
        };

        // 家族関連
        if(this.disableFamily) {
            // With family disabled, each element shows only the avatar's own level.
            for(int i = 0; i < elements.Count; i++) {
                elements[i].InitializeAsAvatar((Skill.Type)(i + 1), levels[i], avatarOwn);
            }
        } else {
            for(int i = 0; i < elements.Count; i++) {
                // familySkills is read by type number, i + 1, not by the zero-based element index.
                elements[i].Initialize((Skill.Type)(i + 1), familySkills[i + 1], levels[i], familyOwn, avatarOwn);
            }
        }
    }

    // SkillElementを生成
    private void CreateSkillElements() {
        elements = new List<AvatarSkillElement>();
        // Exactly nine elements are made to match the nine entries of the levels array; a
        // different count would read past that array or leave rows unset.
        for(int i = 1; i <= 9; i++) {
            AvatarSkillElement element = elementPrefab.InstantiateTo<AvatarSkillElement>(elementGrid.transform);
            // Element 3, for example, is renamed "0003_" plus its prefab name, so sorting by name
            // keeps creation order.
            element.name = string.Format("{0:D4}_{1}", i, element.name);
            elements.Add(element);
        }

        // Flags the grid to lay out the new children rather than positioning them here.
        elementGrid.repositionNow = true;
    }
}

/*
 * Fills a cut-in window with an entrance exam result. It first passes its serialized cut-in type
 * to the base class. It then shows the avatar playing its cut-in animation, the avatar's name, age
 * and gender, and the university's full name. Where their labels are assigned, it also shows the
 * result rank, the entry count and the enrolled count as localized text.
 */
using UnityEngine;

/// <summary>
/// 入試の結果を表示するウィンドウクラス
/// </summary>
public class CutinJudgementWindow : CutinWindowBase
{
    private AvatarModel avatar;
    private Model.MstUniversity mstUniversity;

    [SerializeField]
    private CutinType cutinType;

    [SerializeField]
    private UIAvatarView avatarView = null;

    [SerializeField]
    private UILabel avatarNameLabel = null;

    [SerializeField]
    private UILabel avatarAgeLabel = null;

    [SerializeField]
    private UIAvatarGenderIcon avatarGenderIcon;

    [SerializeField]
    private UILabel universityNameLabel = null;

    [SerializeField]
    private UILabel resultOrderLabel;

    [SerializeField]
    private UILabel entryCountLabel;

    [SerializeField]
    private UILabel enrolledCountLabel;

    /// <summary>
    /// 度数を設定する
    /// </summary>
    public void Initialize(AvatarModel avatar, UniversityModel university, UniversityEntryModel entry)
    {
        // ReceiveSettings must come first, because it stores the type that UpdateAvatarView passes
        // to SwitchedToCutinAnimation and starts the base timer that gates closing.
        ReceiveSettings(cutinType);
        this.avatar = avatar;
        mstUniversity = university.MstUniversity;

        UpdateAvatarView();
        UpdateUniversityName();

        // The three count labels may be left unassigned in the prefab, and each line is written
        // only when its label is present.
        if (resultOrderLabel != null)
        {
            resultOrderLabel.text = Localization.Format("CutinJudgementWindow.ResultOrder", entry.rank);
        }

        if (entryCountLabel != null)
        {
            entryCountLabel.text = Localization.Format("CutinJudgementWindow.EntryCount", university.entryCount);
        }

        if (enrolledCountLabel != null)
        {
            enrolledCountLabel.text = Localization.Format("CutinJudgementWindow.EnrolledCount", university.enrolledCount);
        }
    }

    private void UpdateUniversityName()
    {
        universityNameLabel.text = mstUniversity.FullName;
    }

    private void UpdateAvatarView()
    {
        avatarView.Load(avatar);
        // The view's control is treated as an NGUIAvatarControl so that the avatar just loaded
        // plays the animation for the type set by ReceiveSettings.
        var avatarControl = avatarView.Control as NGUIAvatarControl;
        avatarControl.SwitchedToCutinAnimation(type);
        avatarNameLabel.text = this.avatar.name;
        avatarAgeLabel.text = AvatarDecorator.AgeText(this.avatar, true);
        avatarGenderIcon.Gender = this.avatar.gender;
    }
}

/*
 * Shows the outcome of one finished parade: the noble's avatar and animation, a grade stamp,
 * rewards split across members, the point breakdown and timings, with penalty markings for a rage
 * quit. Initialize stores the result and derives the parade point total, then UpdateView fills
 * every part. Start and PlayOpenSound read the same result for the fail effect and the opening
 * jingle, so Initialize must come before them. Rewards are granted only when the window
 * disappears: GainReward hands rank points, experience, money and icons to the game, and the
 * parade point total is added to the user's summary.
 */
using System.Collections;
using UnityEngine;

public class ParadeResultWindow : WindowUI
{
    #region public idea

    #endregion

    #region private idea
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel rankPointLabel;
    [SerializeField] private UILabel expLabel;
    [SerializeField] private UILabel moneyLabel;

    [SerializeField] private UILabel cheerPointLabel;
    [SerializeField] private UILabel timeBonusPointLabel;
    [SerializeField] private UILabel paradePointLabel;
    [SerializeField] private UILabel trendPointLabel;

    /// <summary>
    /// Nothing in this class writes these labels; UpdatePenaltyTimeView only wraps whatever text
    /// they already hold.
    /// </summary>
    [SerializeField] private UILabel cheerPointPPLabel;
    [SerializeField] private UILabel timeBonusPointPPLabel;
    [SerializeField] private UILabel paradePointPPLabel;
    [SerializeField] private UILabel trendPointPPLabel;

    [SerializeField] private UILabel elapsedTimeLabel;
    [SerializeField] private UILabel totalTimeLabel;
    [SerializeField] private UILabel averageTimeLabel;
    [SerializeField] private UILabel totalCountLabel;

    /// <summary>
    /// These penalty objects are only ever activated by UpdatePenaltyTimeView, never deactivated
    /// here.
    /// </summary>
    [SerializeField] private GameObject elapsedTimePenaltyIcon;
    [SerializeField] private GameObject totalTimePenaltyIcon;
    [SerializeField] private GameObject penaltyNoticeMessage;

    [SerializeField] private GameObject confetti;
    [SerializeField] private GameObject averageTime;
    [SerializeField] private GameObject timeArea;
    [SerializeField] private GameObject endLabel;

    [SerializeField] private UIAvatarView avatarView;

    [SerializeField] private ParadeResultStamp resultStamp;

    /// <summary>
    /// The jingle sound names are chosen by grade in PlayOpenSound.
    /// </summary>
    [SerializeField] private string veryGoodJingle;

    [SerializeField] private string goodJingle;

    [SerializeField] private string badJingle;

    /// <summary>
    /// The failEffect is instantiated under this object only for RageQuit, once the window is open.
    /// </summary>
    [SerializeField] private GameObject failEffectPos;

    [SerializeField] private Prefab failEffect;

    private ParadeNobleResultModel result;
    private AvatarModel nobleAvatar;
    /// <summary>
    /// Sum of cheer, time bonus and trend points, used both for display and for the amount granted
    /// when the window disappears.
    /// </summary>
    private int paradePoint;
    #endregion

    #region unity method
    #endregion 
	#region public method
    public void Initialize(ParadeNobleResultModel result)
    {
        this.result = result;
        // For example, 120 cheer plus 30 time bonus plus 50 trend gives 200.
        paradePoint = result.CheerPoint + result.TimeBonusPoint + result.TrendPoint;
        UpdateView();
    }

    /// <summary>
    /// Reads result, so Initialize must be called before Unity calls Start.
    /// </summary>
    private void Start()
    {
        if (result.ParadeGrade == ParadeNobleResultModel.Grade.RageQuit)
        {
            StartCoroutine(ShowFailEffect());
        }
    }

    #endregion 
	#region private method
    private void UpdateView()
    {
        // Confetti appears only for Excellent. At event end the time area is swapped for the end
        // label; otherwise the average time shows only for a final result.
        confetti.SetActive(result.ParadeGrade == ParadeNobleResultModel.Grade.Excellent);

        if (result.IsEventEnd)
        {
            timeArea.SetActive(false);
            endLabel.SetActive(true);
        }
        else
        {
            timeArea.SetActive(true);
            endLabel.SetActive(false);
            averageTime.SetActive(result.IsFinal);
        }

        // LoadAvatar must precede SettingNavigationText, which reads nobleAvatar.name.
        LoadAvatar();
        resultStamp.Initialize(result.ParadeGrade);
        SettingNavigationText();
        SettingContentsLabel();
    }

    private void LoadAvatar()
    {
        // A noble type not listed here leaves nobleAvatar unchanged.
        switch (result.NobleType)
        {
            case ParadeNobleType.Knight:
                nobleAvatar = DummyAvatarModelFactory.Knight();
                break;

            case ParadeNobleType.Minister:
                nobleAvatar = DummyAvatarModelFactory.Minister();
                break;

            case ParadeNobleType.Princess:
                nobleAvatar = DummyAvatarModelFactory.Princess();
                break;

            case ParadeNobleType.Prince:
                nobleAvatar = DummyAvatarModelFactory.Prince();
                break;

            case ParadeNobleType.Prince2:
                nobleAvatar = DummyAvatarModelFactory.Prince2();
                break;

            case ParadeNobleType.Queen:
                nobleAvatar = DummyAvatarModelFactory.Queen();
                break;

            case ParadeNobleType.King:
                nobleAvatar = DummyAvatarModelFactory.King();
                break;
        }

        avatarView.Load(nobleAvatar);

        // Excellent and Good play Happy, and middle grades play Idle. Poor and Timeup play Hate,
        // while RageQuit plays Hate with an argument of 2.
        switch (result.ParadeGrade)
        {
            case ParadeNobleResultModel.Grade.Excellent:
            case ParadeNobleResultModel.Grade.Good:
                avatarView.AnimationRequest = AnimationRequest.Parade.Happy();
                break;
            case ParadeNobleResultModel.Grade.Normal:
            case ParadeNobleResultModel.Grade.Bad:
            case ParadeNobleResultModel.Grade.EventEnd:
                avatarView.AnimationRequest = AnimationRequest.Parade.Idle();
                break;
            case ParadeNobleResultModel.Grade.Poor:
            case ParadeNobleResultModel.Grade.Timeup:
                avatarView.AnimationRequest = AnimationRequest.Parade.Hate();
                break;
            case ParadeNobleResultModel.Grade.RageQuit:
                avatarView.AnimationRequest = AnimationRequest.Parade.Hate(2);
                break;
        }
        avatarView.Flip = true;
    }

    private void SettingNavigationText()
    {
        titleLabel.text = Localization.Format("ParadeResultWindow.Title" + ".Text", nobleAvatar.name);
    }

    private void SettingContentsLabel()
    {
        // Each reward line gets the per-member share, the member count and the total. Integer
        // division truncates, so 100 rank points over 3 members shows 33. MembersCount must be
        // nonzero, or the division throws DivideByZeroException.
        rankPointLabel.text = Localization.Format("ParadeResultWindow.Reward" + ".Text", (result.RankPoint / result.MembersCount), result.MembersCount, result.RankPoint);
        expLabel.text = Localization.Format("ParadeResultWindow.Reward" + ".Text", result.Exp / result.MembersCount, result.MembersCount, result.Exp);
        moneyLabel.text = Localization.Format("ParadeResultWindow.Reward" + ".Text", result.Money / result.MembersCount, result.MembersCount, result.Money);

        cheerPointLabel.text = result.CheerPoint.ToString();
        timeBonusPointLabel.text = result.TimeBonusPoint.ToString();
        trendPointLabel.text = result.TrendPoint.ToString();
        paradePointLabel.text = paradePoint.ToString();

        // Raw seconds are formatted by TimeSpan, so 125 becomes 00:02:05.
        elapsedTimeLabel.text = System.TimeSpan.FromSeconds(result.ElapsedTime).ToString();
        totalTimeLabel.text = System.TimeSpan.FromSeconds(result.TotalTime).ToString();
        averageTimeLabel.text = System.TimeSpan.FromSeconds(result.AverageTime).ToString();

        totalCountLabel.text = ParadeDecorator.TotalCount(EvtParade.Current,  Game.User.ParadeBundle.Summary,
                                                           "367999");

        // Runs last so the penalty format wraps the texts already set above.
        UpdatePenaltyTimeView();
    }

    /// <summary>
    /// Granting happens here, so it occurs whenever the window disappears and before the base
    /// handling. The summary total grows only for a positive paradePoint.
    /// </summary>
    protected override void OnDisappear()
    {
        GainReward();

        var summary = Game.User.ParadeBundle.Summary;

        if (paradePoint > 0) summary.AddTotalPoint(paradePoint);

        base.OnDisappear();
    }


    /// <summary>
    /// All icons start at the zero position, and only the parade point icon gets an explicit target
    /// transform. Money is added straight to the user's balance, while rank points and experience
    /// go through IngameController. Each reward is granted only when it is positive.
    /// </summary>
    private void GainReward()
    {
        var iconStartPos = Vector3.zero;
        var iconEndPos = IngameController.Instance.IngameUIRoot.paradeSummaryTransform;

        if(result.RankPoint > 0){
            IngameController.Instance.AddRankPoint(result.RankPoint, iconStartPos, IconLauncher.Type.Homing);
        }
        if(result.Exp > 0){
            IngameController.Instance.AddExp(result.Exp, iconStartPos, IconLauncher.Type.Homing);
        }
        if(result.Money > 0){
            Game.User.Money += result.Money;
            SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(iconStartPos, result.Money);
        }
        if(paradePoint > 0){
            SingletonBehaviour<IconLauncher>.Instance.CreateHomingParadeCheerPointIcon(iconStartPos, iconEndPos, paradePoint);
        }
    }

    /// <summary>
    /// A rage quit wraps every reward, point and elapsed-time label in the penalty format and turns
    /// them white. The total time is also marked when the parade carries a penalty flag, even
    /// without a rage quit.
    /// </summary>
    private void UpdatePenaltyTimeView()
    {
        var isRageQuit = result.ParadeGrade == ParadeNobleResultModel.Grade.RageQuit;

        if (result.ParadeGrade == ParadeNobleResultModel.Grade.RageQuit)
        {
            rankPointLabel.color = Color.white;
            rankPointLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", rankPointLabel.text);
            expLabel.color = Color.white;
            expLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", expLabel.text);
            moneyLabel.color = Color.white;
            moneyLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", moneyLabel.text);
            elapsedTimeLabel.color = Color.white;
            elapsedTimeLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text",
                                                         System.TimeSpan.FromSeconds(result.ElapsedTime).ToString());
            cheerPointLabel.color = Color.white;
            cheerPointLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", cheerPointLabel.text);
            timeBonusPointLabel.color = Color.white;
            timeBonusPointLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text",
                                                            timeBonusPointLabel.text);
            paradePointLabel.color = Color.white;
            paradePointLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", paradePointLabel.text);
            trendPointLabel.color = Color.white;
            trendPointLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", trendPointLabel.text);
            cheerPointPPLabel.color = Color.white;
            cheerPointPPLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", cheerPointPPLabel.text);
            timeBonusPointPPLabel.color = Color.white;
            timeBonusPointPPLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text",
                                                              timeBonusPointPPLabel.text);
            paradePointPPLabel.color = Color.white;
            paradePointPPLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", paradePointPPLabel.text);
            trendPointPPLabel.color = Color.white;
            trendPointPPLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text", trendPointPPLabel.text);
            elapsedTimePenaltyIcon.SetActive(true);
            penaltyNoticeMessage.SetActive(true);
        }

        if (isRageQuit || Game.User.ParadeBundle.Parade.IsPenalty)
        {
            totalTimeLabel.color = Color.white;
            totalTimeLabel.text = Localization.Format("ParadeResultWindow.Penalty" + ".Text",
                                                       System.TimeSpan.FromSeconds(result.TotalTime).ToString());
            totalTimePenaltyIcon.SetActive(true);
            penaltyNoticeMessage.SetActive(true);
        }
    }

    /// <summary>
    /// Polls once per frame until the window is open, so the effect appears only after opening.
    /// </summary>
    private IEnumerator ShowFailEffect()
    {
        while (!IsOpen)
        {
            yield return null;
        }

        failEffect.InstantiateTo(failEffectPos.transform);
    }

    /// <summary>
    /// Excellent plays the very-good jingle, Good and Normal play the good jingle, and Bad, Poor
    /// and RageQuit play the bad jingle. Timeup and EventEnd play the base opening sound and skip
    /// any jingle.
    /// </summary>
    protected override void PlayOpenSound()
    {
        string se = null;
        switch (result.ParadeGrade)
        {
            case ParadeNobleResultModel.Grade.Excellent:
                se = veryGoodJingle;
                break;

            case ParadeNobleResultModel.Grade.Good:
            case ParadeNobleResultModel.Grade.Normal:
                se = goodJingle;
                break;

            case ParadeNobleResultModel.Grade.Bad:
            case ParadeNobleResultModel.Grade.Poor:
            case ParadeNobleResultModel.Grade.RageQuit:
                se = badJingle;
                break;
            case ParadeNobleResultModel.Grade.Timeup:
            case ParadeNobleResultModel.Grade.EventEnd:
                base.PlayOpenSound();
                return;
            default:
                base.PlayOpenSound();
                break;
        }

        SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate(se);
    }

    #endregion 
}

/*
 * Fills one ranking row from a BalloonRankingModel with the avatar, rank number, family name,
 * points, level, medal and rank icon. It marks the current user's own row and lets other rows
 * visit that user's room. Initialize must run before OnGotoOtherButton, because the button handler
 * reads the stored model.
 */
using UniRx;
using UniPromise;
using UnityEngine;

public class BalloonRankingListItem : MonoBehaviour {

    [SerializeField]
    AvatarIconView iconView;
    [SerializeField]
    UILabel userNameLabel;
    [SerializeField]
    UILabel pointLabel;
    [SerializeField]
    UILabel levelLabel;
    [SerializeField]
    UISprite medalSprite;
    [SerializeField]
    RankIcon rankIcon;
    [SerializeField]
    UILabel rankingNumberLabel;
    [SerializeField]
    UIButton gotoOtherButton;
    [SerializeField]
    GameObject myRankingBg;
    [SerializeField]
    GameObject otherRankingBg;
    
    BalloonRankingModel model;

    public void Initialize (BalloonRankingModel model) {
        this.model = model;

        UpdateView ();
    }

    //見た目更新
    void UpdateView() {
        // ユーザーのアイコンを変更
        iconView.Model = model.UserProfile.HeadAvatar;

        // 順位
        rankingNumberLabel.text = model.rankNum.ToString ();

        // 名前
        userNameLabel.text = UserDecorator.FamilyName (model.UserProfile);

        // スコア
        pointLabel.text = model.point.ToString ();

        // 奥様猫LV
        levelLabel.text = model.UserProfile.Level.ToString ();

        // メダルのスプライト
        medalSprite.spriteName = RankingModel.MedalSpriteName (model.rankNum);

        // 猫友とのランク一致率
        rankIcon.Initialize(model.UserProfile.MstRank);

        // 背景の色のアレ
        bool myRanking = model.UserProfile.Id == Game.User.Id;
        // The own row gets myRankingBg and a disabled visit button; every other row gets
        // otherRankingBg and an enabled button.
        myRankingBg.SetActive (myRanking);
        otherRankingBg.SetActive (!myRanking);
        gotoOtherButton.isEnabled = !myRanking;
    }

    //他の人の部屋へのボタン
    public void OnGotoOtherButton () {
        // Visits the listed user's room with the current user's family head avatar.
        IngameController.Instance.VisitStranger (Game.User.Avatars.FamilyHead, model.UserProfile.Id);
    }
}

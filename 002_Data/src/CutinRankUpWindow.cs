/*
 * Shows the rank-up cut-in and applies the effects of each rank crossed. Initialize sets the old
 * and new rank sprites, then walks every rank from oldRank+1 to newRank. For each rank it applies
 * facility activations, sums unlock amounts by image path and sums item rewards by item ID. It
 * then builds the icons, grants the items and scrolls to the top. Closing after a rank-name
 * promotion preloads BGM and closes all UI. On disappear, the rank-up field effect plays, then
 * supplemental tutorials, then a possible store-review prompt, then onFinish.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ランク昇級カットインクラス
/// </summary>
public class CutinRankUpWindow : CutinWindowBase
{
    [SerializeField]
    private UISprite oldRankSprite;

    [SerializeField]
    private UISprite oldRankStarSprite;

    [SerializeField]
    private UISprite oldRankBgSprite;

    [SerializeField]
    private UISprite newRankSprite;

    [SerializeField]
    private UISprite newRankStarSprite;

    [SerializeField]
    private UISprite newRankBgSprite;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private Prefab UnlockFacilityPrefab;

    private int oldValue;
    private int newValue;
    /// <summary>
    /// Keeps PreloadBgm to one run, since both OnAnimationEnd and OnCloseButtonClicked may call it.
    /// </summary>
    private bool isLoaded = false;
    private bool isRankNameUp;

    public Action onFinish;

    /// <summary>
    /// ランク昇級名誉の表示
    /// </summary>
    /// <param name="oldRank">変更前ランク</param>
    /// <param name="newRank">変更後ランク</param>
    public void Initialize(int oldRank, int newRank)
    {
        ReceiveSettings(CutinType.RankUp);

        var items = Game.User.Items;

        oldValue = oldRank;
        newValue = newRank;
        // A rank-name promotion is a new rank whose star value is 1, except rank 1 itself. This
        // flag gates the BGM preload and closing all UI.
        isRankNameUp = (MstRank.CalcRankStarValue(newValue) == 1) && (newValue != 1);

        UpdateSprite();

        // ランク報酬の表示とアイテムの追加
        var rewards = new Dictionary<int, int>();
        // Maps image path to summed amount, so the same unlock over several ranks shows as one
        // icon with the total.
        var unlock = new Dictionary<string, int>();

        // 一度増やしたアイコンを更新できるように
        for (var i = oldRank + 1; i <= newRank; i++)
        {
            var mst = MstRank.FindByRankLevel(i);

            // ランク昇級設定を取得
            if (mst.RankupActivations != null)
            {
                foreach (var activation in mst.RankupActivations)
                {
                    string path = activation.ImagePath;
                    // An activation without Amount gets an icon straight away with amount 0, which
                    // UnlockIcon hides, and the new badge. It changes no facility.
                    if (activation.Amount == null)
                    {
                        int amount = 0;
                        CreateUnlockIcon(path, amount, true);
                    }
                    else
                    {
                        int amount = (int)activation.Amount;

                        // 施設開放
                        FacilityModel model = SingletonBehaviour<FacilityManager>.Instance.FindModelByMstFacilityId((int)activation.MstFacilityId);
                        // A rank facility gains capacity by the amount. Among other facilities
                        // only the Sea category has an effect here, reloading the order board. In
                        // both cases the amount still counts toward the icon.
                        if (model.MstFacility.IsRankFacility)
                        {
                            model.Capacity += amount;
                        }
                        else
                        {
                            if (model.MstFacility.Category == FacilityCategory.Sea)
                            {
                                SingletonBehaviour<OrderBoardManager>.Instance.RankUpReload();
                            }
                        }

                        // ランク昇級時に獲得したアイコンが同じ場合は個数を増やして表示する
                        if (unlock.ContainsKey(path))
                        {
                            unlock[path] += amount;
                        }
                        else
                        {
                            unlock.Add(path, amount);
                        }
                    }
                }
            }

            // アイテム報酬を取得
            if (mst.RankupRewards != null)
            {
                foreach (var rankupReward in mst.RankupRewards)
                {
                    int itemID = rankupReward.mstItemId;
                    int amount = rankupReward.amount;
                    if (rewards.ContainsKey(itemID))
                    {
                        rewards[itemID] += amount;
                    }
                    else
                    {
                        rewards.Add(itemID, amount);
                    }
                }
            }
        }

        // Merged unlock icons are created after the loop without the new badge, so they follow any
        // amount-less activation icons in the grid.
        foreach (var level in unlock)
        {
            string path = level.Key;
            int amount = level.Value;

            CreateUnlockIcon(path, amount, false);
        }


        foreach (var reward in rewards)
        {
            int itemID = reward.Key;
            int amount = reward.Value;
            var item = items.FindByMstID(itemID);
            // Item ID 10000 never gets the new badge; for other items IsUngained is read before
            // ObtainItem credits them.
            bool isNew = item.mstItemId != 10000 && item.IsUngained;

            CreateUnlockIcon(item.Mst.ImagePath, amount, isNew);
            ObtainItem(item.mstItemId, amount);
        }

        grid.Reposition();

        // With the content pivot at the top, resetting after Reposition shows the first icons when
        // the list is longer than the view.
        scrollView.contentPivot = UIWidget.Pivot.Top;
        scrollView.ResetPosition();
    }

    public override void OnCloseButtonClicked()
    {
        base.OnCloseButtonClicked();
        // The base close runs in every case; the BGM preload and closing of all UI apply only to a
        // rank-name promotion outside the tutorial.
        if (!isRankNameUp) return;
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) return;
        PreloadBgm();
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();
    }

    protected override void OnDisappear()
    {
        base.OnDisappear();

        // During the main tutorial the field effect, supplemental tutorials and review prompt are
        // all skipped, and onFinish runs directly.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
            if (onFinish != null) onFinish();
            return;
        }

        // The field effect's completion starts the chain: supplemental tutorials, then the
        // store-review check, whose end calls onFinish.
        IngameController.Instance.PlayRankUpField(OpenSupplementalTutorial);
    }

    private void OpenSupplementalTutorial()
    {
        List<SupplementalTutorialModel.Categories> getableTutorialCategory = SupplementalTutorialModel.FindAllRankUpTutorial(oldValue, newValue);
        SingletonBehaviour<TutorialManager>.Instance.ShowInOrderSupplementalTutorial(getableTutorialCategory, OpenAskForStoreReviewDialog);
    }

    private void OpenAskForStoreReviewDialog()
    {
        int askForReviewRank = MstRank.ASK_FOR_STORE_REVIEW_RANK;
        // The prompt appears only when this rank-up crosses the review rank. If that rank were 10,
        // going from 9 to 11 would prompt, but going from 10 to 11 would not.
        if (oldValue < askForReviewRank && askForReviewRank <= newValue)
        {
            ConfirmWindow confirmWindow = ConfirmWindow.Generate
            (
                Localization.Get("CutinRankupWindow.StoreReview.Title"),
                Localization.Get("CutinRankupWindow.StoreReview.OK"),
                Localization.Get("CutinRankupWindow.StoreReview.Cancel"),
                null
            );

            // OK opens the store URL, and onFinish waits until the dialog has disappeared rather
            // than running on the button press.
            confirmWindow.onOK = (_) => {
                Application.OpenURL(OfficialSite.StoreURL);
            };

            confirmWindow.OnDisappeared = () =>
            {
                if (onFinish != null) onFinish();
            };
        }
        else
        {
            if (onFinish != null) onFinish();
        }
    }


    private void UpdateSprite()
    {
        // The rank icon, star and background sprites are set by name for both the old and the new
        // rank.
        oldRankSprite.spriteName = MstRank.GetRankIconPath(oldValue);
        oldRankStarSprite.spriteName = MstRank.GetRankStarIconPath(oldValue);
        oldRankBgSprite.spriteName = MstRank.GetRankBgIconPath(oldValue);
        newRankSprite.spriteName = MstRank.GetRankIconPath(newValue);
        newRankStarSprite.spriteName = MstRank.GetRankStarIconPath(newValue);
        newRankBgSprite.spriteName = MstRank.GetRankBgIconPath(newValue);
    }

    private void CreateUnlockIcon(string path, int amount, bool isNew)
    {
        var icon = Util.InstantiateTo<UnlockIcon>(grid.gameObject, UnlockFacilityPrefab);
        icon.Initialize(path, amount, isNew);
    }

    /// <summary>
    /// アイテムの獲得処理
    /// </summary>
    /// <param name="mstItemId">獲得アイテムのID</param>
    /// <param name="amount">個数</param>
    private void ObtainItem(int mstItemId, int amount)
    {
        if (mstItemId == 10000)
        {
            // ドクロチケット
            IngameController.Instance.User.Crystal += amount;
            IngameController.Instance.IngameUIRoot.UpdateCrystalLabel();
        }
        else
        {
            Game.User.Items.ObtainItem(mstItemId, amount);
        }
    }

    /// <summary>
    /// BGMを先読みする
    /// ランク名昇級カットイン時のみ有効
    /// </summary>
    private void PreloadBgm()
    {
        // Set before the preload so a second caller returns at once.
        if (isLoaded) return;
        isLoaded = true;

        /**注:低容量端末のbgm_home切り替え時のメモリ不足対応**/
        SoundUtil.PreloadBGMWithUserRank(newValue);
        /**注:低容量端末のbgm_home切り替え時のメモリ不足対応**/
    }

    /// <summary>
    /// カットイン終了時のアニメーションで呼び出し
    /// ランク名昇級カットイン時のみ有効
    /// </summary>
    public void OnAnimationEnd()
    {
        // The cut-in animation may trigger the preload before the player closes the window; the
        // close button checks the same conditions, so whichever comes first does the preload.
        if (!isRankNameUp) return;
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) return;
        PreloadBgm();
    }
}

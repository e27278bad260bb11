/*
 * Shows the player's level-up cut-in and grants the rewards of each level crossed. Initialize
 * walks every level from oldLv+1 to newLv. It creates an icon per activation straight away and
 * sums item rewards by item ID. Then it makes one icon per summed item, credits the item, lays out
 * the grid and refreshes the shop menu. When the window disappears, OnDisappear either advances
 * the main tutorial or checks which facility unlock level was crossed. It then focuses that
 * facility and chains any supplemental tutorials before onFinish, comparing against the level
 * range stored by Initialize.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レベルアップカットインクラス
/// </summary>
public class CutinLevelUpWindow : CutinWindowBase
{
    [SerializeField]
    private UILabel oldLvLabel;

    [SerializeField]
    private UILabel newLvLabel;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private Prefab UnlockFacilityPrefab;

    /// <summary>
    /// The range from Initialize is kept so that OnDisappear and FocusUnlockFacility can test which
    /// unlock thresholds the level-up crossed.
    /// </summary>
    private int oldLevel;
    private int newLevel;

    /// <summary>
    /// Invoked at the end of the post-cut-in flow, either directly or as the callback of a tutorial
    /// sequence; it may be left null.
    /// </summary>
    public Action onFinish;

    /// <summary>
    /// レベルアップ名誉の表示
    /// </summary>
    /// <param name="oldLv">変更前レベル</param>
    /// <param name="newLv">変更後レベル</param>
    public void Initialize(int oldLv, int newLv)
    {
        ReceiveSettings(CutinType.LevelUp);

        ItemCollection items = Game.User.Items;

        this.oldLevel = oldLv;
        this.newLevel = newLv;
        oldLvLabel.text = oldLv.ToString();
        newLvLabel.text = newLv.ToString();

        // レベル報酬を取得
        var levels = new Dictionary<int, int>();
        // When newLv is not above oldLv the loop does not run, so no icon or reward is produced,
        // though the grid and shop refresh still happen.
        for (var i = oldLv + 1; i <= newLv; i++)
        {
            var mst = MstLevel.FindByLevel(i);

            // レベルアップ設定を取得
            if (mst.LevelupActivation != null)
            {
                foreach (var activation in mst.LevelupActivation)
                {
                    bool isNew = activation.NewIcon;
                    // Activation icons are not merged, so each activation of each level gets its
                    // own icon; a null Amount becomes 0, which UnlockIcon hides.
                    int amount = activation.Amount ?? 0;
                    CreateUnlockIcon(activation.ImagePath, amount, isNew);
                }
            }

            // アイテム報酬を取得
            if (mst.LevelupReward != null)
            {
                foreach (var levelReward in mst.LevelupReward)
                {
                    int itemID = levelReward.MstItemId;
                    int amount = levelReward.Amount;
                    if (levels.ContainsKey(itemID))
                    {
                        levels[itemID] += amount;
                    }
                    else
                    {
                        levels.Add(itemID, amount);
                    }
                }
            }
        }

        foreach (var level in levels)
        {
            int itemID = level.Key;
            int amount = level.Value;
            var item = items.FindByMstID(itemID);
            // Item ID 10000 never gets the new badge; other items get it only while IsUngained is
            // true, which is read before ObtainItem credits them.
            bool isNew = (item.mstItemId != 10000) && item.IsUngained;

            CreateUnlockIcon(item.Mst.ImagePath, amount, isNew);
            ObtainItem(item.mstItemId, amount);
        }

        // Repositioning once, after all icons exist, lays them out together.
        grid.Reposition();

        IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
    }

    protected override void OnDisappear()
    {
        base.OnDisappear();

        // During the main tutorial the facility focus and supplemental tutorials are skipped; the
        // tutorial step is completed and onFinish runs directly.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
            if (onFinish != null) onFinish();
            return;
        }

        int mineUnlockLevel = SingletonBehaviour<FacilityManager>.Instance.Find(
            f => f.Category == FacilityCategory.Mine
        ).MstData.RequiredLevel;

        int mountainUnlockLevel = SingletonBehaviour<FacilityManager>.Instance.Find(
            f => f.Category == FacilityCategory.Mountain
        ).MstData.RequiredLevel;

        int seaUnlockLevel = SingletonBehaviour<FacilityManager>.Instance.Find(
            f => f.Category == FacilityCategory.Sea
        ).MstData.RequiredLevel;

        // Only the first crossed threshold in the order Mine, Mountain, Sea is handled, so one
        // level-up that passes both the Mine and Sea unlock levels focuses only the Mine.
        if (oldLevel < mineUnlockLevel && newLevel >= mineUnlockLevel)
        {
            FocusUnlockFacility(SupplementalTutorialModel.Categories.ActivateMine, FacilityCategory.Mine);
        }
        else if (oldLevel < mountainUnlockLevel && newLevel >= mountainUnlockLevel)
        {
            FocusUnlockFacility(null, FacilityCategory.Mountain);
        }
        else if (oldLevel < seaUnlockLevel && newLevel >= seaUnlockLevel)
        {
            FocusUnlockFacility(null, FacilityCategory.Sea);
        }
        else
        {
            // When no facility threshold was crossed, all supplemental tutorials for the level
            // range are shown in order, with onFinish as the final callback.
            List<SupplementalTutorialModel.Categories> getableTutorialCategory = SupplementalTutorialModel.FindAllLevelUpTutorial(oldLevel, newLevel);
            SingletonBehaviour<TutorialManager>.Instance.ShowInOrderSupplementalTutorial(getableTutorialCategory, onFinish);
        }
    }

    private void FocusUnlockFacility(SupplementalTutorialModel.Categories? supplementalTutorialCategory, FacilityCategory facilityCategory)
    {
        List<SupplementalTutorialModel.Categories> getableTutorialCategory = SupplementalTutorialModel.FindAllLevelUpTutorial(oldLevel, newLevel);

        // With no tutorial available, or none requested (as for Mountain and Sea), the camera goes
        // straight to the facility, then returns to drag mode, unlocks input and calls onFinish.
        if (getableTutorialCategory.Count == 0 || supplementalTutorialCategory == null)
        {
            IngameController.Instance.FocusFacility(
                    facilityCategory,
                    () =>
                    {
                        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag);
                        IngameController.Instance.UnlockInput();

                        if (onFinish != null)
                        {
                            onFinish();
                        }
                    }
                );
        }
        else
        {
            // Otherwise the requested category is pulled out of the list. The remaining tutorials
            // run first, then the facility focus, and the requested tutorial runs last with
            // onFinish.
            SupplementalTutorialModel.Categories tutorialCategory
                = getableTutorialCategory.Find(c => c == supplementalTutorialCategory && supplementalTutorialCategory != null);

            List<SupplementalTutorialModel.Categories> targetCategory = new List<SupplementalTutorialModel.Categories>();
            targetCategory.Add(tutorialCategory);
            getableTutorialCategory.Remove(tutorialCategory);

            SingletonBehaviour<TutorialManager>.Instance.ShowInOrderSupplementalTutorial(getableTutorialCategory, () =>
            {
                IngameController.Instance.FocusFacility(
                    facilityCategory,
                    () =>
                    {
                        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag);
                        IngameController.Instance.UnlockInput();

                        SingletonBehaviour<TutorialManager>.Instance.ShowInOrderSupplementalTutorial(targetCategory, onFinish);
                    }
                );
            });
        }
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
        // Item ID 10000 is added to the in-game user's Crystal and the crystal label is refreshed;
        // any other ID goes to the user's item collection.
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
}

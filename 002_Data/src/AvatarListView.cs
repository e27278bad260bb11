/*
 * Builds the family avatar screen: adults in a recycling multi-column scroll view, children in a
 * plain grid, and nine family skill totals on the left. Outside the tutorial, Initialize reloads
 * received marriage proposals and may run avatar event checks at home before calling UpdateView;
 * the tutorial reuses already loaded data. Resume and the house extension callback also call
 * UpdateView, which rebuilds everything from AvatarManager. One adoption button fills the slot
 * after the last adult while the house has room, and selecting an item pushes an avatar detail
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 一覧
/// </summary>
public class AvatarListView : BaseUI {

	[SerializeField]private Prefab avatarListItemPrefab;
	[SerializeField]private Prefab adoptedChildButtonPrefab;

	/// <summary>
	/// 成人用
	/// </summary>
	[SerializeField]private UIGrid adultGrid;

	/// <summary>
	/// 子供用
	/// </summary>
	[SerializeField]private UIGrid childGrid;

    /// <summary>
    /// 拡張ボタン
    /// </summary>
    [SerializeField]private UIButton extendButton;

	/// <summary>
	/// ロード中アイコン
	/// </summary>
	[SerializeField]private GameObject loadingIcon;

	/// <summary>
	/// スキルエレメントプレハブ。
	/// </summary>
	[SerializeField] private Prefab skillElementPrefab;

	/// <summary>
	/// スキルグリッド。9個。
	/// </summary>
	[SerializeField] private UIGrid skillGrid;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField]private UIMultiColumnRollScrollView adultScrollView;
    [SerializeField]private UIScrollView childScrollView;

	/// <summary>
	/// 成人タブ
	/// </summary>
	[SerializeField]private AvatarListAdultTab adultTab;

	/// <summary>
	/// 子供タブ
	/// </summary>
	[SerializeField]private AvatarListTab childTab;

    /// <summary>
    /// 成人コンテンツ
    /// </summary>
    [SerializeField]private GameObject adultContents;

    /// <summary>
    /// 子供コンテンツ
    /// </summary>
    [SerializeField]private GameObject childContents;

    /// <summary>
    /// The whole avatar collection, used for the family skill totals; the two lists use Workers and
    /// Unworkers instead.
    /// </summary>
    private List<AvatarModel> avatarModels;

    /// <summary>
    /// Received proposals, filtered per avatar by toAvatarId whenever a list item is initialized.
    /// </summary>
    private List<ProposalModel> receivedModels;

    /// <summary>
    ///  詳細UI
    /// </summary>
    private AvatarWidgetView detailView;

    /// <summary>
    /// Created on the first adoption tap and reused; a new one is built only while this field is
    /// null.
    /// </summary>
    private AdoptedChildSelectView adoptedChildSelectView;

	private AvatarCollection adultModels;
    /// <summary>
    /// The single adoption button instance; the scroll view callback only toggles it active after
    /// creating it once.
    /// </summary>
    private GameObject adoptedbuttonObject;

	/// <summary>
	/// 拡張演出フラグ
	/// </summary>
	private bool bonusExpand;

	/// <summary>
	/// OnDisappear時に養子ボタンへ通知
	/// </summary>
	private Action onDisappear;

	public void Initialize(bool eventSkip, bool bonusExpand = false)
	{
		// Consumed once by RightContentsSet, which clears it after playing the adult tab's expand
		// effect.
		this.bonusExpand = bonusExpand;

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
		{
            avatarModels = AvatarManager.Instance.Collection;
            receivedModels = Game.User.Proposals.Received;

			// tutorialで、ボトルネックになるので、通信を呼ばないよう処理をする
			StartCoroutine(OnTutorialOpen());
        }
        else
		{
			// At home, the event checks run only when eventSkip is false, and the view is rebuilt
			// after they finish; elsewhere it is rebuilt as soon as proposals arrive.
			DialogRefresh(() => {
				if (SceneContext.IsHome && eventSkip == false)
				{
					AvatarEventChecker.Instance.CheckAllEvent(false, true, () => {
						// These callbacks are asynchronous, so the view may already be destroyed
						// when they run.
						if (this.AlreadyDestroyed() == false)
							UpdateView();
					});
				}
				else
				{
					UpdateView();
				}
			});
        }
	}

    /// <summary>
    /// チュートリアル中用、すでにロード済みの情報でUI生成
    /// </summary>
    /// <returns></returns>
	IEnumerator OnTutorialOpen()
	{
		// コンポーネントのロード待ち
		yield return null;

		UpdateView();
	}

	///<inheritdoc/>
	public override void Resume(bool animation)
	{
		base.Resume(animation);

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
        {
			// チュートリアルだけ、リソースを更新しない方式で。
        }
		else
        {
			// Proposals are re-read from the cached user data only at home; elsewhere the last
			// loaded list is kept.
			if (SceneContext.IsHome)
			{
				receivedModels = Game.User.Proposals.Received;
			}
			UpdateView();
        }
    }

	/// <summary>
	/// 結婚申し込み情報も合わせてロード
	/// </summary>
	void DialogRefresh(Action onSuccess)
	{
		avatarModels = AvatarManager.Instance.Collection;

		// タブは通信前にやっておく
		adultTab.Initialize(OnAdultTabSelect, OnBonusExpandFinish);
		childTab.Initialize(OnChildTabSelect);
		// Starts on the adult tab so its contents are visible while proposals load; UpdateView
		// clears the loading icon afterwards.
		OnAdultTabSelect();

		LoadingIcon.InstantiateTo(loadingIcon, false);

		AvatarEventChecker.Instance.ReloadProposal ((ProposalCollection collection) => {
			if (this.AlreadyDestroyed()) {
				return;
			}
			receivedModels	= collection.Received;
			onSuccess();
		});
	}
		
	/// <summary>
	/// ビューの更新
	/// </summary>
	void UpdateView()
	{
		Util.DeleteAllChildren(loadingIcon.transform);

		RightContentsSet();
		LeftContentsSet();
	}

	/// <summary>
	/// 右側(成人・子供)のセット
	/// </summary>
	void RightContentsSet()
	{
		// Both grids are emptied so a rebuild after Resume or an extension does not duplicate
		// items.
		Util.DeleteAllChildren(adultGrid.transform);
		Util.DeleteAllChildren(childGrid.transform);

		adultModels = AvatarManager.Instance.Workers;
		List<AvatarModel> childModels = AvatarManager.Instance.Unworkers;

		// 最初にソートを実行すれば良いので、分けて行う必要がない
		adultModels.SortBirthday(true);
		// HeadToFirst runs after the birthday sort so the sort cannot undo its reordering.
		adultModels.HeadToFirst();

        CreateAdultAvatars();
		ContentsSet(childGrid, childModels);

        adultScrollView.ResetPosition();
        childScrollView.ResetPosition();

		// Adults are counted against the house's capacity; children are counted without one.
		adultTab.SetCount(adultModels.Count, FacilityManager.Instance.MyHouse.Model.Capacity);
		childTab.SetCount(childModels.Count);

		if (bonusExpand) {
			bonusExpand = false;
			adultTab.PlayExpandEffect();
		}
	}

    /// <summary>
    /// Slot count is the number of adults plus one when an adoption slot is due, e.g. 5 adults with
    /// room left give 6. Each slot object the scroll view returns gets a list item while its index
    /// is below the adult count, and the adoption button otherwise.
    /// </summary>
    void CreateAdultAvatars()
    {
        int extra = 0;
        if (IsAddAdoptedChild())
        {
            extra = 1;
        }

        // An empty GameObject serves as the slot template and is destroyed once the scroll view
        // has produced its slots.
        GameObject prefab = new GameObject();
        List<GameObject> initObjs = adultScrollView.Initialize(adultModels.Count + extra, prefab, 12);
        Destroy(prefab);
        for (int i = 0; i < initObjs.Count; i++)
        {
            if (i < adultModels.Count)
            {
                AvatarModel model = adultModels[i];
                AvatarListItem item = Util.InstantiateTo<AvatarListItem>(initObjs[i], avatarListItemPrefab);
                InitializeAvatarListItem(i, item, model);
            }
            else
            {
                adoptedbuttonObject = CreateAdoptedButton(initObjs[i]);
            }
        }
        // Receives the first model index shown and the slot transforms; slot i shows adult index +
        // i. Example: 5 adults, index 3, 3 slots give adults 3 and 4, then the adoption button in
        // the third slot if IsAddAdoptedChild, otherwise that slot is hidden.
        adultScrollView.onUpdateItem = (int index, List<Transform> transforms) =>
        {
            // Hidden first so it is shown only when a slot in this pass lies past the last adult.
            if (this.adoptedbuttonObject != null)
            {
                this.adoptedbuttonObject.SetActive(false);
            }

            for (int i = 0; i < transforms.Count; i++)
            {
                if (i + index < adultModels.Count)
                {
                    transforms[i].gameObject.SetActive(true);

                    // Inactive children are searched too, because an item hidden under the
                    // adoption button must be found and reused.
                    AvatarListItem[] items = transforms[i].GetComponentsInChildren<AvatarListItem>(true);
                    if (items.Length > 0)
                    {
                        InitializeAvatarListItem(i + index, items[0], adultModels[i + index]);
                    }
                }
                else if (IsAddAdoptedChild())
                {
                    if (this.adoptedbuttonObject == null)
                    {
                        this.adoptedbuttonObject = this.CreateAdoptedButton(transforms[i].gameObject);
                    }
                    // The slot's avatar item is hidden so it does not show beneath the adoption
                    // button.
                    AvatarListItem slotItem = transforms[i].GetComponentInChildren<AvatarListItem>();
                    if (slotItem != null)
                    {
                        slotItem.gameObject.SetActive(false);
                    }
                    this.adoptedbuttonObject.SetActive(true);
                }
                else
                {
                    transforms[i].gameObject.SetActive(false);
                }
            }
        };
    }

    /// <summary>
    /// True only at home while adults are fewer than HouseCapacityWithBonus; e.g. 7 adults with
    /// capacity 8 gives true, 8 gives false.
    /// </summary>
    bool IsAddAdoptedChild()
    {
        if (!SceneContext.IsHome)
        {
            return false;
        }

        if (adultModels.Count >= IngameController.Instance.User.HouseCapacityWithBonus)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Names the item by index in four digits (7 becomes 0007). In the tutorial only the last adult
    /// keeps its selection handler and gets a tap indicator; the others cannot be selected.
    /// </summary>
    void InitializeAvatarListItem(int index, AvatarListItem item, AvatarModel model)
    {
        if (item == null)
        {
            return;
        }

        List<ProposalModel> models = receivedModels.FindAll(p => p.toAvatarId == model.id);
        item.gameObject.SetActive(true);
        item.gameObject.name = index.ToString("D4");
        item.Initialize(model, models);

        item.OnSelect = OnSelect;

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
        {
            if (index == this.adultModels.Count - 1)
            {
                Tutorial.IndicatorFactory.GenerateForUI(item.gameObject, new Vector2(0f, 55f), Indicator.Direction.Down, true, Indicator.LabelType.Tap);
            }
            else
            {
                item.OnSelect = null;
            }
        }
    }

    /// <summary>
    /// In the tutorial the button is disabled. Otherwise a tap first plays the adoption
    /// supplementary tutorial, then opens the adopted child selection view; choosing a child runs
    /// the adoption sequence and closes the base UI when it ends. The button's OnDisappear is
    /// stored so this view's OnDisappear forwards to it.
    /// </summary>
    GameObject CreateAdoptedButton(GameObject parent)
    {
        AdoptedChildButton button = Util.InstantiateTo<AdoptedChildButton>(parent, adoptedChildButtonPrefab);
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
        {
            button.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            button.onAdopted = () => {
                SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.GetAdoptive, () => {
                    // The list may be gone by the time the supplementary tutorial finishes.
                    if (this.AlreadyDestroyed() == false) {
                        if (this.adoptedChildSelectView == null)
                        {
                            this.adoptedChildSelectView = UIManager.Instance.GenerateUI<AdoptedChildSelectView>("AdoptedChildSelectView");
                            this.navigation.BaseUI.AddChild(this.adoptedChildSelectView);
                            this.navigation.PushUI(this.adoptedChildSelectView);

                            // 強制的にダイアログ受け取り
                            this.adoptedChildSelectView.ReceiveSettings(false, false);

                            this.adoptedChildSelectView.onDecide = (AvatarModel adoptedChild) =>
                            {
                                var sequence = SequenceManager.Instance.Generate<SequenceAdoptedChild>();
                                sequence.SetParameters(adoptedChild);
                                sequence.onSequenceFinish = () =>
                                {
                                    // Unity's object comparison treats a destroyed component as
                                    // null, so closing is skipped if the list is gone.
                                    if (this != null)
                                    {
                                        this.navigation.BaseUI.Close();
                                    }
                                };
                                SequenceManager.Instance.StartSequence();
                            };
                            this.adoptedChildSelectView.onCreateConflicted = () =>
                            {
                                this.navigation.Back();
                            };
                        }
                    }
                });
            };
            this.onDisappear = button.OnDisappear;
        }
        return button.gameObject;
    }

	/// <summary>
	/// List（grid）のコンテンツを入れる
	/// </summary>
	void ContentsSet(UIGrid grid, List<AvatarModel> models)
	{
		// Every child gets its own item with no recycling; names get a four-digit index prefix,
		// e.g. 0002 for the third child.
		for (int i = 0; i < models.Count; i++)
		{
			AvatarModel avatar = models[i];
			AvatarListItem item = Util.InstantiateTo<AvatarListItem>(grid.gameObject, avatarListItemPrefab);

			item.gameObject.name = i.ToString("D4") + item.gameObject.name;


			List<ProposalModel> models1 = receivedModels.FindAll(p => p.toAvatarId == avatar.id);

			// In the tutorial only the last child is selectable and marked with an indicator.
			if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
			{
				// 最後の子供を、チュートリアル用に
				if (i == models.Count - 1)
				{
					item.Initialize(avatar, models1);	
					item.OnSelect = OnSelect;
                    Tutorial.IndicatorFactory.GenerateForUI(item.gameObject, new Vector2(0f, 55f), Indicator.Direction.Down, false, Indicator.LabelType.Tap);
				}
				else
				{
					item.Initialize(avatar, models1);
				}

			}
			else
			{
				item.Initialize(avatar, models1);
	            item.OnSelect = OnSelect;
			}
		}

		grid.repositionNow = true;
		grid.Reposition();

	}


    /// <summary>
    /// 左側(スキルとボタン)
    /// </summary>
    void LeftContentsSet()
    {
		// Skill totals come from avatarModels, not from the Workers and Unworkers lists shown on
		// the right.
		var family = new FamilySkillCalculator(avatarModels);

		Util.DeleteAllChildren(skillGrid.transform);
		// Types 1 through 9 are cast to Skill.Type and looked up in the calculator by the same
		// number; elements are active only at home.
		for (int type = 1; type <= 9; type++)
		{
			var isActive = SceneContext.IsHome;
			var element = skillElementPrefab.InstantiateTo<AvatarSkillElement>(skillGrid.transform);
			element.gameObject.name = type.ToString("D4") + "_" + element.gameObject.name;
			element.InitializeAsFamily((Skill.Type)type, family[type], isActive);
		}
		skillGrid.repositionNow = true;
		skillGrid.Reposition();

		// Disabled in the tutorial; outside it, shown only at home.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
		{
			extendButton.isEnabled = false;
		}
		else
		{
			extendButton.gameObject.SetActive(SceneContext.IsHome);
		}
    }

    /// <summary>
    /// Passes the detail view whichever list holds the avatar (Unworkers, else Workers). The view
    /// is built and pushed only while none is held; in the tutorial it gets a one-avatar
    /// collection, and away from home it gets the visited profile, the visiting avatar and the
    /// avatar's index.
    /// </summary>
    void OnSelect(AvatarModel avatar)
    {
        var avatars = AvatarManager.Instance.Unworkers;
        if (!avatars.Contains(avatar))
        {
            avatars = AvatarManager.Instance.Workers;
        }

        //選択したらアバター詳細を表示
        if (this.detailView == null)
        {
            this.detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();

			if (SceneContext.IsHome) 
			{
				if (SingletonBehaviour<TutorialManager>.Instance.InTutorial == true)
				{
					this.detailView.InitializeForMyHouse(avatar, new AvatarCollection() { avatar });	
				}
				else
				{
					this.detailView.InitializeForMyHouse(avatar, new AvatarCollection(avatars));	
				}
	        }
	        else
	        {
				var playerProfile = IngameController.Instance.User as NeighborUserModel;
	            this.detailView.InitializeForNeighbor(playerProfile, SceneContext.visitingAvatar, avatars, avatars.IndexOf(avatar));
			}

			this.navigation.BaseUI.AddChild(this.detailView);
			this.navigation.PushUI(this.detailView);
        }
    }

	// 成人タブ選択
	void OnAdultTabSelect() 
	{
		adultTab.SetActive(true);
        adultContents.SetActive(true);

		childTab.SetActive(false);
        childContents.SetActive(false);
	}

	// 子供タブ選択
	void OnChildTabSelect() 
	{
		adultTab.SetActive(false);
        adultContents.SetActive(false);

		childTab.SetActive(true);
        childContents.SetActive(true);
	}

	/// <summary>
	/// ボーナス拡張演出終了時
	/// </summary>
	void OnBonusExpandFinish() {
		adultTab.UpdateVisual();
	}

    protected override void OnDisappear ()
    {
        base.OnDisappear ();

		// Set only by an adoption button created outside the tutorial.
		if(onDisappear != null) {
			onDisappear();
		}
    }


    /// マイハウスの拡張ウィンドウを表示
    public void OnExpandButton()
    {
        // On completion the view is rebuilt so the capacity count and adoption slot reflect the
        // new capacity, then the expand effect plays.
        var win = UIManager.Instance.PresentUI<InventoryExtensionWindow>();
        win.Initialize(FacilityManager.Instance.MyHouse.Model, () =>
        {
            UpdateView();
            this.adultTab.PlayExpandEffect();
        }, null);
    }
}

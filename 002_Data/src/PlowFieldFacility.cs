/*
 * Runs a farm plot that an avatar plants and waters, and lets one avatar work several plots at
 * once. The static groupList links each working avatar to the plots it serves: LinkAvatar makes a
 * group on the first plot through the base link, and later plots join that group. UnlinkAvatar
 * hands the avatar back through the base only when its last plot is released. A tap on a growing
 * plot opens a gift popup or the avatar picker; the picker leads to the seed dialog, and
 * OnUtilized then schedules a crop notification from the static endAtList that every plot shares.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;
using Tutorial;

public class PlowFieldFacility : UtilityFacilityBase
{
    /// <summary>
    /// Open seed dialog for this plot; AgainOpenChooseDialog and OpenAvatarMenu do nothing while it
    /// is set, so only one can be open per plot.
    /// </summary>
    private ItemChooseDialog itemChooseDialog;
    private AvatarSelectWindow avatarSelectWindow;
    private ButlerGiftMessagePopup giftMessagePopup;

    /// <summary>
    /// One working avatar and the plots it has been linked to, in link order; the group is complete
    /// once no plots remain.
    /// </summary>
    private class PlowFieldGroup
    {
        public AvatarControl assignAvatar;
        public List<PlowFieldFacility> fields;
        public PlowFieldFacility firstField;

        public PlowFieldGroup(AvatarControl avatar)
        {
            assignAvatar = avatar;
            fields = new List<PlowFieldFacility>();
        }

        /// <summary>
        /// Assigns the avatar to the field and adds the field to this group
        /// </summary>
        public void Link(PlowFieldFacility field)
        {
            // Clearing first leaves this plot with only the group's avatar, even if another avatar
            // was attached before.
            field.avatarControls.Clear();
            field.avatarControls.Add(assignAvatar);
            fields.Add(field);

            //NOTE: Keeps track of the first field the avatar touched
            if (assignAvatar.TileObject == null)
                assignAvatar.TileObject = field;

            // Always the earliest linked plot still in the list. UnLink does not update it, so
            // after the last plot is removed it still points at the plot that was first when Link
            // last ran.
            firstField = fields[0];
        }

        public void UnLink(PlowFieldFacility field)
        {
            fields.Remove(field);

            // While plots remain, the avatar is moved to the earliest one left. When the group
            // empties, neither TileObject nor avatarControls is touched here; UnlinkAvatar then
            // passes the avatar to base.UnlinkAvatar.
            if (!IsCompleted())
            {
                assignAvatar.TileObject = fields[0];
                field.avatarControls.Clear();
            }
        }

        public bool IsCompleted()
        {
            return fields.Count == 0;
        }

        /// <summary>
        /// True if any plot in the group is showing a gift popup; OnTap uses this to keep the popup
        /// from stacking across plots.
        /// </summary>
        public bool IsOpenedGiftMessagePopup()
        {
            return fields.Exists(f => f.IsOpenedGiftPopup);
        }
    }

    [SerializeField]
    private GameObject selectCoverObject;
    [SerializeField]
    private GameObject remainTimeCoverObject;

    /// <summary>
    /// Shared by every plot: filled by the first GetHandoffButler call and returned by every later
    /// call.
    /// </summary>
    private static AvatarModel restoreButler = null;

    /// <summary>
    /// Groups for all plots in the scene; ClearGroup empties it.
    /// </summary>
    private static List<PlowFieldGroup> groupList = new List<PlowFieldGroup>();
    /// <summary>
    /// Crop end times sorted latest first, so index 0 is the time the single crop notification is
    /// set for.
    /// </summary>
    private static List<GameTime> endAtList = new List<GameTime>();

    public ItemChooseDialog ItemChooseUI { get { return itemChooseDialog; } }
    public bool IsOpenedGiftPopup { get { return giftMessagePopup != null ? true : false; } }

    public static void ClearGroup()
    {
        groupList.Clear();
    }

    private static PlowFieldGroup FindGroup(AvatarControl assignAvatar)
    {
        return groupList.Find(g => g.assignAvatar == assignAvatar);
    }

    private static PlowFieldGroup FindGroup(AvatarModel model)
    {
        return groupList.Find(g => g.assignAvatar.Id == model.id);
    }

    public FacilitySlot FacilitySlot {
        get{
            // RestoreSlots prepares exactly one slot, so slot 0 is the only slot.
            return facilitySlots[0];;
        }
    }

    protected override void RestoreSlots()
    {
        base.RestoreSlots();
        PrepareEmptySlots(1);
    }

    public override void Start()
    {
        base.Start();
        AnimeNone();
    }

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);

        // Outside home, and for a tap claimed by the tutorial, the slot is not tapped either.
        if (!isHome)
        {
            return;
        }

        if (CheckOnTapTutorialTarget)
            return;

        // The slot is waiting, meaning a crop is growing: offer the gift if one is due, otherwise
        // open the avatar picker so the plot can be worked.
        if (FacilitySlot.IsWaiting)
        {
            // 農場作業栽培中
            if (ShouldTakeGiftItem())
            {
                if (!groupList.Exists(fg => fg.IsOpenedGiftMessagePopup()))
                {
                    string message = Localization.Get("ButlerGiftMessagePopup.Message");
                    giftMessagePopup = ButlerGiftMessagePopup.Generate(message);
                }
            }
            else
            {
                OpenAvatarMenu();
            }
        }

        // Reached whether or not the slot is waiting.
        FacilitySlot.OnTap(isHome);
    }

    /// <summary>
    /// 栽培クエストの、栽培対象を受け取るべきかどうか。
    /// </summary>
    /// <returns>受け取るならtrue</returns>
    private bool ShouldTakeGiftItem()
    {
        // Returns true at the first recipe of this facility whose seed the player has run out of
        // and cannot get back another way. The seed must be unlocked, must not be a trade good and
        // must have none left. It must also not be growing in any field slot or sitting in a trade
        // ship container.
        var recipes = MstItemRecipe.FindAllRecipeByFacilityID(Model.mstFacilityId);
        var slots = FacilityManager.Instance.CollectSlotModel(FacilityCategory.Field);

        var lowestLevelRecipe = GetLowestLevelRecipe(recipes);
        var tradeShip = Game.User.TradeShip;

        foreach (var recipe in recipes)
        {
            var ingredientId = recipe.Ingredients[0].MstItemId;
            var ingredient = Game.User.Items.FindByMstID(ingredientId);

            // 最低レベルのレシピ以外はレベルをチェック。
            if (ingredientId != lowestLevelRecipe.ProductId)
            {
                var level = IngameController.Instance.User.Level;
                if (!MstLevelupReward.CheckRewarded(level, ingredientId))
                {
                    continue;
                }
            }

            // 交易品は取らない。
            if (ingredient.Mst.TradeItem)
            {
                continue;
            }
            // 残りがまだあるなら取らない。
            else if (ingredient.amount > 0)
            {
                continue;
            }
            // 今栽培されているなら取らない。
            else if (slots.Exists(fs =>
            {
                var mstRecipe = fs.MstItemRecipe;
                if (mstRecipe == null)
                {
                    return false;
                }
                return (mstRecipe.MstItem.Id == ingredientId);
            }))
            {
                continue;
            }
            // 交易船で交易中または注文されているなら取らない。
            else if (tradeShip.ProductContainers.Exists(pc =>
            {
                return ((pc != null)
                        && (pc.Category == MstCityProduct.Category.Item)
                        && (pc.ProductId == ingredientId));
            }))
            {
                // 栽培しない。
                continue;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 必要レベルが最も低いレシピを返す。
    /// 同じレベルのレシピが複数あれば、最も短時間で生産できるものを返す。
    /// </summary>
    private MstItemRecipe GetLowestLevelRecipe(List<MstItemRecipe> recipes)
    {
        // Sorting a copy leaves the caller's list in its order. Example: levels 1, 1, 3 with
        // durations 60 and 30 for the level-1 recipes give the level-1 recipe taking 30.
        List<MstItemRecipe> recipesCopy = new List<MstItemRecipe>(recipes);
        recipesCopy.Sort((l, r) => l.RequiredLevel - r.RequiredLevel);
        var level1List = recipesCopy.FindAll(r => r.RequiredLevel == recipesCopy[0].RequiredLevel);

        if (level1List.Count > 1)
        {
            level1List.Sort((l, r) => l.RequiredDuration - r.RequiredDuration);
        }

        return level1List[0];
    }

    private void AnimeNone()
    {
        selectCoverObject.SetActive(false);
        remainTimeCoverObject.SetActive(false);
    }

    private void AnimeSelected()
    {
        selectCoverObject.SetActive(true);
        remainTimeCoverObject.SetActive(false);
    }

    private void AnimeRemainTime()
    {
        selectCoverObject.SetActive(false);
        remainTimeCoverObject.SetActive(true);
    }

    public void OpenAvatarMenu()
    {
        // A butler on this plot blocks manual assignment; the handoff message is shown instead.
        if (BelongMainAvatar != null && BelongMainAvatar.ModelData.IsButler)
        {
            ShowButlerHandoffMessage();
            return;
        }

        if (itemChooseDialog != null)
            return;

        // 使用可能なアバターを抜き出す
        AvatarCollection collection = new AvatarCollection();

        var plowFields = SingletonBehaviour<FacilityManager>.Instance.FindAll<PlowFieldFacility>(null);

        foreach (var am in SingletonBehaviour<AvatarManager>.Instance.Workers)
        {
            if (!am.Workable)
            {
                continue;
            }

            // True when the worker is already the main avatar on some plot; a busy worker is still
            // offered then, so an avatar already farming can take on more plots.
            bool moreNotThis = plowFields.Exists(f => f.BelongMainAvatar != null && f.BelongMainAvatar.ModelData.id == am.id);

            if (am.IsBusy && !moreNotThis)
            {
                continue;
            }

            // A worker with no workload left can't be charged for another plot, so it is left out.
            if (am.AvailableWorkload() == 0)
            {
                continue;
            }
            collection.Add(am);
        }

        if (collection.Count == 0)
        {
            NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
            return;
        }

        if (avatarSelectWindow == null)
        {
            // The window is only created when none is open; decide calls
            // OnAvatarSelectDialogDecide.
            collection.SortForWork(Model.MstFacility);
            SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow", window =>
            {
                this.avatarSelectWindow = window;
                avatarSelectWindow.ReceiveSettings(MstData.Name, DisplayNumType.Vitality, collection, MstData);
                // 決定時コールバック
                avatarSelectWindow.onDecide = OnAvatarSelectDialogDecide;
            });
        }
    }

    private void OnAvatarSelectDialogDecide(List<AvatarModel> list)
    {
        // Only the first chosen avatar is used; the window is set up for one worker.
        AvatarModel avatar = list[0];
        OpenSeedMenu(avatar);
    }

    private void OpenSeedMenu(AvatarModel avatarModel, bool targetAvatar = false)
    {
        if (BelongMainAvatar != null && BelongMainAvatar.ModelData.IsButler)
        {
            ShowButlerHandoffMessage();
            return;
        }

        Vector2 pos = Vector2.zero;
        // With targetAvatar the dialog sits at a fixed offset of (0, 80); otherwise it goes at the
        // tooltip position. The Vector3 is turned into a Vector2, dropping z.
        if (targetAvatar)
        {
            pos = new Vector3(0, 80);
        }
        else
        {
            pos = ToolTipPosition();
        }

        itemChooseDialog = SingletonBehaviour<UIManager>.Instance.PresentUI<ItemChooseDialog>();
        var list = MstItemRecipe.FindAllRecipeByFacilityID(Model.mstFacilityId);
        itemChooseDialog.Initialize(this, list, avatarModel, transform, pos);
        // The selected cover stays on until the dialog closes.
        AnimeSelected();
        itemChooseDialog.OnClose = () =>
        {
            AnimeNone();
        };
    }

    /// <summary>
    /// Lists the ring of cells at the given distance around center, starting from the middle of the
    /// left side. Trace for distance 1 at (0,0): (-1,0), (-1,1), (0,1), (1,1), (1,0), (1,-1),
    /// (0,-1), (-1,-1), which is eight cells with center excluded.
    /// </summary>
    private List<GridUV> GetClockwiseOrder(GridUV center, int distance)
    {
        GridUV topLeft = center + new GridUV(-distance, distance * -1);
        GridUV bottomLeft = center + new GridUV(-distance, distance);
        GridUV topRight = center + new GridUV(distance, distance);
        GridUV bottomRight = center + new GridUV(distance, -distance);

        List<GridUV> uvs = new List<GridUV>();
        // Midpoint v of the left edge, where the walk begins; the final loop fills the left edge
        // back up to just before it.
        float uvStartU = (topLeft.v + bottomLeft.v) / 2;
        for (int i = 0; i <= (bottomLeft.v - topLeft.v + 1) / 2; ++i)
        {
            uvs.Add(new GridUV(topLeft.u, uvStartU + i));
        }
        for (int i = 1; i < bottomRight.u - bottomLeft.u + 1; ++i)
        {
            uvs.Add(new GridUV(bottomLeft.u + i, bottomLeft.v));
        }
        for (int i = 1; i < topRight.v - bottomRight.v + 1; ++i)
        {
            uvs.Add(new GridUV(topRight.u, topRight.v - i));
        }
        for (int i = 1; i < topRight.u - topLeft.u + 1; ++i)
        {
            uvs.Add(new GridUV(bottomRight.u - i, bottomRight.v));
        }
        for (int i = 1; i < (bottomLeft.v - topLeft.v + 1) / 2; ++i)
        {
            uvs.Add(new GridUV(topLeft.u, topLeft.v + i));
        }

        return uvs;
    }

    /// <summary>
    /// The same ring walked the other way. Trace for distance 1 at (0,0): (-1,-1), (0,-1), (1,-1),
    /// (1,0), (1,1), (0,1), (-1,1), (-1,0), ending on the left-side middle cell.
    /// </summary>
    private List<GridUV> GetCounterclockwiseOrder(GridUV center, int distance)
    {
        GridUV topLeft = center + new GridUV(-distance, distance * -1);
        GridUV bottomLeft = center + new GridUV(-distance, distance);
        GridUV topRight = center + new GridUV(distance, distance);
        GridUV bottomRight = center + new GridUV(distance, -distance);

        List<GridUV> uvs = new List<GridUV>();
        float uvStartU = (topLeft.v + bottomLeft.v) / 2;
        for (int i = 0; i < (bottomLeft.v - topLeft.v + 1) / 2; ++i)
        {
            uvs.Add(new GridUV(bottomLeft.u, uvStartU - i - 1));
        }
        for (int i = 1; i < bottomRight.u - topLeft.u + 1; ++i)
        {
            uvs.Add(new GridUV(topLeft.u + i, topLeft.v));
        }
        for (int i = 1; i < topRight.v - bottomRight.v + 1; ++i)
        {
            uvs.Add(new GridUV(bottomRight.u, bottomRight.v + i));
        }
        for (int i = 1; i < topRight.u - bottomLeft.u + 1; ++i)
        {
            uvs.Add(new GridUV(topRight.u - i, topRight.v));
        }
        for (int i = 1; i <= (bottomLeft.v - topLeft.v + 1) / 2; ++i)
        {
            uvs.Add(new GridUV(bottomLeft.u, bottomLeft.v - i));
        }

        return uvs;
    }

    /// <summary>
    /// An avatar counts as free if it has workload left and is not placed at a facility outside the
    /// Field category. One already working a plot is still free.
    /// </summary>
    public static bool IsFreeAvatar(AvatarModel avatar)
    {
        if (avatar == null)
            return false;
        if (avatar.AvailableWorkload() <= 0)
            return false;
        var aControl = AvatarManager.Avatars.FindByID(avatar.id.Value);
        if (aControl != null && aControl.Facility != null && aControl.Facility.Category != FacilityCategory.Field)
            return false;
        return true;
    }

    /// <summary>
    /// True only when the avatar's current facility is in the Field category.
    /// </summary>
    public static bool IsPlowFieldAvatar(AvatarControl avatar)
    {
        if (avatar == null)
            return false;
        if (avatar.Facility == null)
            return false;
        if (avatar.Facility.Category != FacilityCategory.Field)
            return false;
        return true;
    }

    public override void CloseAllRetainUI()
    {
        // Guards against reading slot 0 when no slot exists yet.
        if (SlotCount != 0)
            FacilitySlot.CloseAllRetainUI();
        AnimeNone();
        if (itemChooseDialog != null)
            itemChooseDialog.Close(false);
    }

    /// <summary>
    /// アイテム選択時
    /// </summary>
    public override void OnUtilized(MstItemRecipe mstRecipe, AvatarModel avatarModel, bool alchemizeFlg)
    {
        base.OnUtilized(mstRecipe, avatarModel, alchemizeFlg);

        AnimeNone();
        // The slot's endAt is set by the base call, so the notification must be scheduled after
        // it.
        SetNotification(FacilitySlot.SlotModel.endAt);
    }

    public void SetNotification(GameTime endAt)
    {
        // Notifications are only managed in the home scene.
        if (!SceneContext.IsHome)
            return;
        // Past end times are dropped first so index 0 is a crop that is still growing.
        endAtList.RemoveAll(e => e < GameTime.Now);
        if (!endAtList.Contains(endAt))
        {
            endAtList.Add(endAt);
            endAtList.Sort((l, r) => r.CompareTo(l));
        }
        // Only the latest crop sets the notification, so it fires when every crop is done.
        // Example: with [10:30, 10:20], adding 10:25 gives [10:30, 10:25, 10:20] and nothing is
        // rescheduled.
        if (endAtList[0] == endAt)
        {
            int limit = (int)(endAtList[0] - GameTime.Now).TotalSeconds;
            // Skipped when the player has turned off crop notifications or the firing time falls
            // in the silent period.
            if (Game.User.notification.Check(NotificationModel.Type.Crops)
                && !NotificationModel.CheckSilentTime(limit))
            {
                string message = Localization.Get("Crops.Notification");
                LocalNotificationManager.SetNotification(message, limit, 7000);
            }
        }
    }

    /// <summary>
    /// Only acts when this plot's end time is the latest. It removes that time and either cancels
    /// notification 7000 or reschedules for the next latest. Example: removing 10:30 from [10:30,
    /// 10:25] reschedules for 10:25.
    /// </summary>
    public void CancelNotification()
    {
        endAtList.RemoveAll(e => e < GameTime.Now);
        if (endAtList.Count <= 0)
            return;
        if (endAtList[0] != FacilitySlot.SlotModel.endAt)
            return;
        endAtList.RemoveAt(0);
        if (endAtList.Count <= 0)
            LocalNotificationManager.CancelNotification(7000);
        else
            SetNotification(endAtList[0]);
    }

    protected override string OverrideAnimeName
    {
        get
        {
            return "Watering";
        }
    }

    protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore = false, string overrideAnime = null, float delaySeconds = 0f)
    {
        if (avatarModel == null)
        {
            return null;
        }

        // The group is found by avatar id, so a second plot finds the avatar placed by the first.
        PlowFieldGroup group = FindGroup(avatarModel);
        AvatarControl ac = BelongMainAvatar;

        // first field, and avatarControl is null
        if (group == null)
        {
            // First plot for this avatar: the base link places the avatar, and the resulting
            // control becomes the group's avatar.
            ac = base.LinkAvatar(avatarModel, restore, overrideAnime, delaySeconds);
            group = new PlowFieldGroup(ac);
            groupList.Add(group);
        }
        else if (!restore)
        {
            // Each later plot costs one workload, except while restoring saved state.
            avatarModel.ConsumeWorkload();
        }

        group.Link(this);

        // On a later plot this is the plot's own main avatar as read before Link ran.
        return ac;
    }

    public override void UnlinkAvatar(AvatarControl avatar, bool immediate = false, float delaySeconds = 0f)
    {
        // Ignores avatars that are not working this plot.
        if (!avatarControls.Contains(avatar))
        {
            return;
        }

        PlowFieldGroup group = FindGroup(avatar);

        if (group == null)
        {
            Debug.LogWarning("this avatar is not assigned to any fields.");
            return;
        }

        group.UnLink(this);

        // all groups is completed
        if (group.IsCompleted())
        {
            base.UnlinkAvatar(avatar, immediate, delaySeconds);
            groupList.Remove(group);
        }
    }

    protected override AvatarModel GetHandoffButler()
    {
        // Cached statically, so every plot restores the same butler.
        if (restoreButler == null)
        {
            restoreButler = base.GetHandoffButler();
        }

        return restoreButler;
    }

    public override TileObject.RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl avatar)
    {
        // The avatar is restored standing on the top of the entrance tile.
        Vector3 pos = FarmRoot.Territory.Tiles.TileTop(GetEntranceTile(avatar));

        return new TileObject.RestoreAvatarParameter(pos, 1.0f);
    }

    public override void OnProduceCompleted()
    {
        AnimeNone();

        AvatarControl avatarControl = BelongMainAvatar;

        // Nothing to release if the main avatar is not attached to this plot.
        if (!avatarControls.Contains(avatarControl))
        {
            return;
        }
        // The group is fetched before unlinking because UnlinkAvatar removes a completed group
        // from groupList; the local reference is still readable afterwards.
        PlowFieldGroup group = FindGroup(avatarControl);
        UnlinkAvatar(BelongMainAvatar);

        // all groups is completed
        if (group.IsCompleted())
        {
            // Closes the seed dialog that may still be open on the group's first plot.
            if (group.firstField != null && group.firstField.ItemChooseUI != null)
            {
                group.firstField.ItemChooseUI.Close();
            }

            // for tutorial unlock
            if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
            {
                string stepTag = SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag;
                // In the tutorial, input locked during the FieldCollect step is released once the
                // avatar's plots are all harvested.
                if (stepTag == "FieldCollect")
                {
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                }
            }
        }
    }

    /// <summary>
    /// 作業量が残っていて、植えられる種があれば、種選択ダイアログを再度開く。
    /// </summary>
    public void AgainOpenChooseDialog(AvatarModel avatar)
    {
        // Skips when a dialog is already open or the avatar has no workload left.
        if (itemChooseDialog != null)
            return;

        if (avatar.AvailableWorkload() == 0)
            return;

        var recipies = MstItemRecipe.FindAllRecipeByFacilityID(Model.mstFacilityId);
        foreach (var recipe in recipies)
        {
            var ingredient = recipe.Ingredients[0];
            var item = Game.User.Items.FindByMstID(ingredient.MstItemId);
            // The dialog reopens only if at least one recipe has enough seeds, a met level and a
            // met skill; the first such recipe found triggers it.
            bool isLevelOk = (Game.User.Level >= recipe.RequiredLevel);
            bool isSkillOk = recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection);
            bool isSeedOk = item.IsEnough(ingredient.Amount);

            if (isSeedOk && isLevelOk && isSkillOk)
            {
                OpenSeedMenu(avatar);
                break;
            }
        }
    }

    public override void ShowTutorialUtilizeIndicator()
    {
        if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            return;
        }
        // The pointer is only shown during the tutorial.
        IndicatorFactory.GenerateForField(gameObject, null, Indicator.Direction.Up, Indicator.LabelType.None);
    }

    public void OnEnterTutorial(Tutorial.Event e)
    {
        // Only the seed and collect tutorial steps dim plots.
        if (!IsTutorialStepSeed() && !IsTutorialStepCollect())
        {
            return;
        }

        // コレジャナイ判定
        GameObject go = e.stepGroup.Target.GetObject();
        if (go == null)
        {
            return;
        }

        // hit test で　enable に帰るから、自身がターゲットにならないならグレイアウトする
        if (gameObject != go)
        {
            var sprites = new List<SpriteRenderer>(gameObject.GetComponentsInChildren<SpriteRenderer>(true));
            facilitySlots.ForEach(slot =>
            {
                sprites.AddRange(slot.gameObject.GetComponentsInChildren<SpriteRenderer>(true));
            });

            foreach (var sprite in sprites)
            {
                // A sprite already stored is skipped, so repeated calls do not darken it twice and
                // the first saved color is the one restored.
                if (colorReseter.ContainsKey(sprite))
                {
                    continue;
                }

                colorReseter.Add(sprite, sprite.color);
                Color color = sprite.color;
                color *= new Color(0.5f, 0.5f, 0.5f, 1.0f);
                sprite.color = color;
            }
        }
    }

    public void OnExitTutorial(Tutorial.Event e)
    {
        if (!IsTutorialStepSeed() && !IsTutorialStepCollect())
        {
            return;
        }

        // Restores the saved colors, skipping sprites destroyed in the meantime, then clears the
        // map so the next dimming starts fresh.
        foreach (var pair in colorReseter)
        {
            SpriteRenderer sprite = pair.Key;
            if (sprite == null)
            {
                continue;
            }
            if (sprite.gameObject == null)
            {
                continue;
            }

            sprite.color = pair.Value;
        }
        colorReseter.Clear();
    }

    /// <summary>
    /// Original sprite colors saved by OnEnterTutorial and put back by OnExitTutorial.
    /// </summary>
    private Dictionary<SpriteRenderer, Color> colorReseter = new Dictionary<SpriteRenderer, Color>();

    /// <summary>
    /// True for the four seed-buying and planting tutorial states.
    /// </summary>
    private bool IsTutorialStepSeed()
    {
        TutorialStates tutorialState = Game.User.TutorialState;

        if (tutorialState == TutorialStates.DIRECT_BUY_SEED)
            return true;
        else if (tutorialState == TutorialStates.BUY_SEED)
            return true;
        else if (tutorialState == TutorialStates.SEED01)
            return true;
        else if (tutorialState == TutorialStates.SEED02)
            return true;

        return false;
    }

    /// <summary>
    /// True for the four harvest tutorial states.
    /// </summary>
    private bool IsTutorialStepCollect()
    {
        TutorialStates tutorialState = Game.User.TutorialState;

        if (tutorialState == TutorialStates.COLLECT01)
            return true;
        else if (tutorialState == TutorialStates.COLLECT02)
            return true;
        else if (tutorialState == TutorialStates.COLLECT03)
            return true;
        else if (tutorialState == TutorialStates.COLLECT04)
            return true;

        return false;
    }
}

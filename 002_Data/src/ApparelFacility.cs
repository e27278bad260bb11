/*
 * Runs a facility where a tapped avatar is assigned to produce apparel, and schedules a local
 * notification for when a slot finishes. A tap at home first collects one finished slot;
 * otherwise, once the workshop tutorial step allows, it opens an avatar picker or goes straight to
 * the apparel tooltip for the avatar already linked. The picker's decide callback feeds the same
 * tooltip path. Linking and unlinking an avatar start and stop the working animation, and vertex
 * lookups mirror left and right when the facility faces back.
 */
using UnityEngine;
using UnityEngine.WSA;

public class ApparelFacility : UtilityFacilityBase
{
    AvatarSelectWindow avatarSelectWindow;
    ApparelToolTip apparelToolTip;

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);

        if (!isHome) { return; }

        // Only the first completed slot is collected per tap, and the tap ends there without
        // opening any menu.
        foreach (var slot in facilitySlots)
        {
            if(slot.IsCompleted)
            {
                slot.Collect();
                return;
            }
        }

        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.WorkshopTap, () =>
        {
            if (BelongMainAvatar == null)
            {
                OpenAvatarMenu();
            }
            else
            {
                OpenApparelDialog(BelongMainAvatar.ModelData);
            }
        }, 
        true);

    }

    void OpenAvatarMenu()
    {
        // An open picker blocks a second one from being presented.
        if (avatarSelectWindow != null) { return; }

        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => a.Workable && a.IsAvailable && !a.IsWorking());
        workers.SortForWork(Model.MstFacility);

        // The list is filtered and sorted before this check, so the message appears only when no
        // worker passes all three conditions.
        if (workers.Count == 0)
        {
            NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
            return;
        }

        avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
        avatarSelectWindow.ReceiveSettings(MstData.Name, DisplayNumType.Vitality, workers, MstData);
        avatarSelectWindow.onDecide = OnAvatarSelectDialogDecide;
    }

    void OnAvatarSelectDialogDecide(System.Collections.Generic.List<AvatarModel> list)
    {
        // Only the first chosen avatar is used, so the list must hold at least one entry.
        var avatar = list[0];
        OpenApparelDialog(avatar);
    }

    void OpenApparelDialog(AvatarModel avatar)
    {
        // Slots are sized to the avatar's maximum workload before the tooltip is built from them.
        PrepareEmptySlots(avatar.MaxWorkload());

        apparelToolTip = SingletonBehaviour<UIManager>.Instance.PresentUI<ApparelToolTip>("ApparelToolTip");
        apparelToolTip.Initialize(transform, ToolTipPosition(), avatar, Slots);

        // Storing it in the base field lets the base class manage this tooltip like any other
        // facility tooltip.
        toolTipUI = apparelToolTip;
    }

    protected override string OverrideAnimeName
    {
        get { return "WorkingManufacturer"; }
    }

    protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds)
    {
        StartWorkingAnimation();

        return base.LinkAvatar(avatarModel, restore, overrideAnime, delaySeconds);
    }

    public override void UnlinkAvatar(AvatarControl avatar, bool immediate, float delaySeconds)
    {
        base.UnlinkAvatar(avatar, immediate, delaySeconds);

        EndWorkingAnimation();
    }


    public void SetNotification(FacilitySlotModel slotModel)
    {
        if (!SceneContext.IsHome) { return; }

        // The time left until the slot ends is cut to whole seconds.
        var seconds = (int)(slotModel.endAt - GameTime.Now).TotalSeconds;

        if ((Game.User.notification.Check(NotificationModel.Type.Manufacturer)) && !NotificationModel.CheckSilentTime(seconds))
        {
            var message = Localization.Format("Manufacturer.Notification", slotModel.MstItemRecipe.MstCostume.Name);
            // The id is 9000 plus the slot id, so slot 3 gives 9003; the cancel method uses the
            // same formula and must stay in step with it.
            var id = 9000 + (int)slotModel.id;
            LocalNotificationManager.SetNotification(message, seconds, id);
        }
    }

    public void CancelNotification(FacilitySlotModel slotModel)
    {
        var id = 9000 + (int)slotModel.id;
        LocalNotificationManager.CancelNotification(id);
    }

    public override void OnProduceCompleted()
    {
        // Tooltips close only when no slot is still in use.
        if (!IsExistUtilizingSlot())
        {
            CloseAllRetainUI();
        }
        
        base.OnProduceCompleted();
    }

    public override void CloseAllRetainUI()
    {
        foreach (var slot in facilitySlots)
        {
            slot.HideToolTip();
        }
    }

    public int GetVertexPropertyCount()
    {
        var path = GetComponent<PathWithDirection>();
        if (path == null) {
            return 0;
        }

        return path.Count;
    }

    public VertexProperty GetVertexProperty(int index)
    {
        var path = GetComponent<PathWithDirection>();

        var property = path.GetProperty(index);

        // A back-facing facility is mirrored, so Left and Right are swapped and any other horizon
        // value is returned unchanged.
        if (Direction == FacilityModel.Direction.Back)
        {
            if (property.horizon == VertexProperty.Horizon.Left)
            {
                property.horizon = VertexProperty.Horizon.Right;
            }
            else if (property.horizon == VertexProperty.Horizon.Right)
            {
                property.horizon = VertexProperty.Horizon.Left;
            }
        }

        return property;
    }
}

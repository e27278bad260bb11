/*
 * Weed obstacle on the farm. Removing it uses one stocked removal item when one is available.
 * Otherwise it opens a window to pay crystals and removes through the alchemize request. Both
 * paths share RemoveCommon: achievement and rank point, cut animation, removal from FarmRoot, and,
 * once the request resolves, the drop and the swap of the old weed model for the new one.
 * RemoveWithoutEffect does the same bookkeeping for a new model that the caller supplies.
 */
using UnityEngine;

/// <summary>
/// 雑草
/// </summary>
public class WeedObject : ObstacleObject
{
	/// <summary>
	/// Set by Initialize and cleared in OnDespawned.
	/// </summary>
	private WeedModel model;

	public WeedModel WeedModel {
		get { return this.model; }
	}

	public void Initialize(WeedModel model)
	{
		this.model = model;
		this.Initialize(model.MstObstacle);
	}

    protected override bool Remove(GameObject gameObject)
    {
        var stockItem = Game.User.Items.FindByMstID(this.mstObstacle.MstItemId);
        // The stock is lowered locally before the removal request is made.
        if (stockItem.amount > 0)
        {
            stockItem.DecreaseAmount(1);
            RemoveCommon(this.model.Remove());
        }
        else
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.diamondOpneSe);
            string displayMessage = Localization.Get("Obstacle.UseDiamondWindow.Message");
            var needCrystal = Game.Config.Price.obstacleRemoveCost;
            var window = UseDiamondWindow.Generate(displayMessage, needCrystal, 
                Localization.Get("Obstacle.UseDiamondWindow.OK"), 
                Localization.Get("Obstacle.UseDiamondWindow.Cancel"),
                Localization.Get("Obstacle.UseDiamondWindow.NoticeMessage"));

            // The crystal removal starts only after the player confirms; applyMethod gets
            // needCrystal once the request completes.
            window.onUseCrystal = (applyMethod) => 
            {
                RemoveCommon(this.model.AlchemizeRemove().Done(weed =>
                {
                    applyMethod(needCrystal, Vector3.zero);
                }));
            };
        }
        // Returns false on both paths; the actual removal runs through RemoveCommon.
        return false;
    }

    private void RemoveCommon(UniPromise.Promise<WeedModel> promise)
    {
        // Achievement, rank point, sound and animation happen immediately, before the promise
        // resolves.
        IngameController.Instance.Achieve(Model.MstAchievement.Categories.RemoveWeed, 1, null);
        var homingPosition = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);
        IngameController.Instance.AddRankPoint(1, homingPosition);
        SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_etc_weed_cut");
        this.PlayCutAnimation();
        SingletonBehaviour<FarmRoot>.Instance.Remove(this);
        if (this.dialog != null)
        {
            this.dialog.Close();
        }
        AnimationControl control = this.GetComponent<AnimationControl>();
        if (control != null)
        {
            // With an AnimationControl, OnPlayedRemoveAnimation runs from its callback; otherwise
            // it runs right away.
            control.onDestroyDeadTree = OnPlayedRemoveAnimation;
        }
        else
        {
            OnPlayedRemoveAnimation();
        }

        promise.Done(newModel =>
        {
            // this.model is still the old weed here: its drop is granted, its timer stopped and it
            // is replaced by newModel before sentRemove is set.
            this.GainDropItem(this.model.MstObstacleDrop, homingPosition);
            FarmRoot.Obstacle.StopTimerCount(this.model.Counter);
            FarmRoot.Obstacle.RenewalWeedModels(this.model, newModel);
            FarmRoot.Obstacle.GrowthMonitor(newModel);

            sentRemove = true;
        });
        this.StartCoroutine(WaitForRemove());
    }

    // 略式的に除去の処理を行う
    public void RemoveWithoutEffect(WeedModel newModel)
    {
        // Same model bookkeeping as RemoveCommon, but with no request, sound, rank point, drop or
        // dialog handling.
        IngameController.Instance.Achieve(Model.MstAchievement.Categories.RemoveWeed, 1, null);
        this.PlayCutAnimation();
        SingletonBehaviour<FarmRoot>.Instance.Remove(this);
        FarmRoot.Obstacle.StopTimerCount(this.model.Counter);
        FarmRoot.Obstacle.RenewalWeedModels(this.model, newModel);
        FarmRoot.Obstacle.GrowthMonitor(newModel);
        sentRemove = true;
        this.StartCoroutine(WaitForRemove());
    }


    protected override void OnDespawned()
    {
        base.OnDespawned();
        this.model = null;    
    }
}//end class

/*
 * Represents one entry in a costume-pattern trade lineup, identified by mstItemId, and looks up
 * its master item and recipe lazily and caches them. The recipe's ingredients decide whether the
 * trade costs crystals or items, which IsTradable and NeedCrystal both use. Trade and
 * TradeByCrystal mark the entry sold out and then send the request through the event API or the
 * regular API, depending on the master item.
 */
using UniRx;
using UnityEngine;
using UniPromise;

public class CostumePatternLineupModel : BaseModel
{
	public int mstItemId;
	public bool soldout;

	private MstItemRecipe mstItemRecipe;
	private Model.MstItem mstItem;

	public CostumePatternLineupModel(){}

	public bool IsEvtItem {
		get {
			return this.MstItem.IsEvtCostumePattern;
		}
	}



	/// <summary>
	/// True when every ingredient uses item id 10000. With an empty ingredient list, both this and
	/// IsItemTrade are true, because TrueForAll returns true on an empty list.
	/// </summary>
	public bool IsCrystalTrade {
		get {
			bool truth = this.MstItemRecipe.Ingredients.TrueForAll((ingredient)=>{
				return ingredient.MstItemId == 10000;
			});
			return truth;
		}
	}

	public bool IsItemTrade {
		get {
			bool truth = this.MstItemRecipe.Ingredients.TrueForAll((ingredient)=>{
				return ingredient.MstItemId != 10000;
			});
			return truth;
		}
	}


	public bool IsSkillFulCostume (AvatarCollection workers)
	{
		var mstCostume = Model.MstCostume.FindByPatternID (MstItem.Id);
		var mstItemRecipe = MstItemRecipe.FindByMstCostumeId (mstCostume.Id);



		return mstItemRecipe.isSkillOk(AvatarManager.Instance.Collection);
	}

	/// <summary>
	/// A crystal trade compares only the first ingredient's amount with the crystal count.
	/// Otherwise, the user's held amount of each ingredient item must cover what that ingredient
	/// needs.
	/// </summary>
	public bool IsTradable (int userCrystal, ItemCollection userItems)
	{
		if (IsCrystalTrade) {
			return NeedCrystal <= userCrystal;
		}
		return MstItemRecipe.Ingredients.TrueForAll ((ingredient) => {
			return userItems.FindByMstID (ingredient.MstItemId).amount >= ingredient.Amount;
		});
	}
	/// <summary>
	/// 結晶交換の時に、必要な結晶の数
	/// </summary>
	/// <value>The need crystal.</value>
	public int NeedCrystal {
		get{
			return IsCrystalTrade ? this.MstItemRecipe.Ingredients [0].Amount : 0;
		}
	}
	public Model.MstItem MstItem {
		get {
			// A null lookup result is not cached, so the lookup runs again on the next access.
			if (mstItem == null) {
				mstItem = Model.MstItem.FindById (mstItemId);
			}
			return mstItem;
		}
	}

	public MstItemRecipe MstItemRecipe {
		get { 
			if (mstItemRecipe == null) {
				mstItemRecipe = MstItemRecipe.FindByMstItemId (mstItemId);
			}
			return mstItemRecipe;
		}
	}

	public Promise<GameTime> Trade ()
	{
		// soldout is set before the request is sent and is not reset here whatever the request's
		// outcome.
		soldout = true;
		if (IsEvtItem) {
			return Api.HarborApi.EvtTrade (this);
		} else {
			return Api.HarborApi.Trade (this);
		}
	}

	/// <summary>
    /// 結晶交換を行う時に使うAPI
	/// </summary>
	/// <returns>The by crystal.</returns>
	public Promise<GameTime> TradeByCrystal ()
	{
		soldout = true;
		if (IsEvtItem) {
			return Api.HarborApi.EvtTradeByCrystal (this);
		} else {
			return Api.HarborApi.TradeByCrystal (this);
		}
	}

}

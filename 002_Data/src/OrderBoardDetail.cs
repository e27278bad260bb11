/*
 * Fills a detail panel for one selected order and shows the campaign banner. ActiveDetail stores
 * the order, swaps the active and inactive graphics, then branches on order kind (princess, king
 * or regular) to set the reward icons, title, reward labels and one row per requirement. Princess
 * orders list costume products counted by color, while the other kinds list required items from
 * the order's master data. The label and row helpers all read orderModel, so they rely on
 * ActiveDetail having set it first. Start runs once and shows at most one campaign banner.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderBoardDetail : MonoBehaviour
{
    /// <summary>
    /// Null until the first ActiveDetail call; every label and row helper reads it.
    /// </summary>
    OrderModel orderModel;
    [SerializeField]
    GameObject activeGraphic;
    [SerializeField]
    GameObject deactiveGraphic;
    [SerializeField]
    UILabel rewardMoney;
    [SerializeField]
    UILabel rewardExp;
    [SerializeField]
    UILabel rewardRank;
    [SerializeField]
    UILabel rewardPrincessRankBase;
    [SerializeField]
    UILabel rewardPrincessRankMulti;
    [SerializeField]
    UILabel orderTitle;
    [SerializeField]
    UILabel moneyCampaignMultiplierLabel;
    [SerializeField]
    UILabel moneyCampaignTimeLabel;
    [SerializeField]
    UILabel expCampaignMultiplierLabel;
    [SerializeField]
    UILabel expCampaignTimeLabel;
    [SerializeField]
    GameObject moneyIconObj;
    [SerializeField]
    GameObject expIconObj;
    [SerializeField]
    GameObject rankIconObj;
    [SerializeField]
    GameObject moneyCampaignObj;
    [SerializeField]
    GameObject expCampaignObj;
    /// <summary>
    /// Fixed pool of row widgets: row i shows the i-th requirement and rows past the requirement
    /// count are hidden, so requirements beyond the pool size get no row.
    /// </summary>
    public List<OrderBoardConsumptionItem> consumptionItemList = new List<OrderBoardConsumptionItem>();

    /// <summary>
    /// Reads campaign state once at startup; the money campaign is checked first, so when both
    /// campaigns are active only the money banner is shown.
    /// </summary>
    void Start()
    {
        if (Game.Evt.IsOrderFever)
        {
            moneyCampaignObj.SetActive (true);
            moneyCampaignMultiplierLabel.gameObject.SetActive (true);
            moneyCampaignMultiplierLabel.text = Localization.Format ("OrderBoardDetail.MoneyCampaign.Multiplier", Game.Evt.orderFever.multiplier);
            // The "M/d HH:mm" pattern gives month and day without leading zeros and a 24-hour
            // time.
            var startDate = Game.Evt.orderFever.startAt.ToString ("M/d HH:mm");
            var endDate = Game.Evt.orderFever.endAt.ToString ("M/d HH:mm");
            moneyCampaignTimeLabel.text = Localization.Format("OrderBoardDatail.Campaign.Period", startDate, endDate);
        }
        else if (Game.Evt.IsExpOrderFever)
        {
            expCampaignObj.SetActive (true);
            expCampaignMultiplierLabel.gameObject.SetActive (true);
            expCampaignMultiplierLabel.text = Localization.Format ("OrderBoardDetail.ExpPointCampaign.Multiplier", Game.Evt.expFever.multiplier);
            var startDate = Game.Evt.expFever.startAt.ToString ("M/d HH:mm");
            var endDate = Game.Evt.expFever.endAt.ToString ("M/d HH:mm");
            expCampaignTimeLabel.text = Localization.Format("OrderBoardDatail.Campaign.Period", startDate, endDate);
        }
        else
        {
            // With no campaign running, the money banner and its multiplier label are hidden.
            moneyCampaignObj.SetActive (false);
            moneyCampaignMultiplierLabel.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Princess is tested before king, so a model flagged as both takes the princess path. Princess
    /// and king orders show only the rank icon, while regular orders show the money and exp icons
    /// and labels.
    /// </summary>
    public void ActiveDetail(OrderModel model)
    {
        orderModel = model;
        activeGraphic.SetActive(true);
        deactiveGraphic.SetActive(false);
        if (orderModel.IsPrincessOrder) {
            moneyIconObj.SetActive (false);
            expIconObj.SetActive (false);
            rankIconObj.SetActive (true);
            // The IsPrincessOrder check must match the runtime type, or princessOrder is null and reading
            // Title throws.
            PrincessOrderModel princessOrder = orderModel as PrincessOrderModel;
            orderTitle.text = princessOrder.Title;
            SetPrincessOrderRankPointLabel ();
            CheckCostume ();
        } else if(orderModel.IsKingOrder){
            moneyIconObj.SetActive (false);
            expIconObj.SetActive (false);
            rankIconObj.SetActive (true);
            orderTitle.text = orderModel.Mst.Title;
            SetKingOrderRankPointLabel ();
            CheckItem ();
        } else {
            moneyIconObj.SetActive (true);
            expIconObj.SetActive (true);
            rankIconObj.SetActive (false);
            orderTitle.text = orderModel.Mst.Title;
            SetExpPointLabel ();
            SetMoneyLabel ();
            CheckItem ();
        }
    }

    /// <summary>
    /// Only swaps the graphics back; the labels and rows keep whatever the last ActiveDetail wrote.
    /// </summary>
    public void DeactiveDetail()
    {
        activeGraphic.SetActive(false);
        deactiveGraphic.SetActive(true);
    }

    /// <summary>
    /// For each row below the required item count, looks up the user's item by master id and
    /// compares the owned amount with the required one. Example: owning 3 of 5 hides the check icon
    /// and writes "[ff0000]3[-]/5", NGUI color markup that shows the owned count in red. Owning 7
    /// of 5 shows the check icon and "7/5".
    /// </summary>
    void CheckItem()
    {
        for(var i = 0; i < consumptionItemList.Count; i++)
        {
            if (i < orderModel.Mst.RequiredItems.Count)
            {
                consumptionItemList[i].gameObject.SetActive(true);
                var itemModel = Game.User.Items.FindByMstID(orderModel.Mst.RequiredItems[i].MstItemId);
                if (itemModel.amount < orderModel.Mst.RequiredItems[i].Amount) {
                    consumptionItemList[i].CheckIcon.SetActive(false);
                    consumptionItemList[i].NumLabel.text = "[ff0000]"+itemModel.amount + "[-]" +"/" + orderModel.Mst.RequiredItems[i].Amount;
                } else {
                    consumptionItemList[i].CheckIcon.SetActive(true);
                    consumptionItemList[i].NumLabel.text = itemModel.amount +"/" + orderModel.Mst.RequiredItems[i].Amount;
                }
                consumptionItemList[i].SetIcon(itemModel.Mst);
            } else {
                consumptionItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works like CheckItem, but the owned count is the number of the product's costume in the
    /// specific color the product asks for, taken from the user's costume collection.
    /// </summary>
    void CheckCostume()
    {
        var order = orderModel as PrincessOrderModel;
        var costumeItemCollection = Game.User.Costumes;
        for (var i = 0; i < consumptionItemList.Count; i++)
        {	
            if (i < order.Products.Count)
            {

                consumptionItemList[i].gameObject.SetActive(true);
                var mstCostume = order.Products [i].MstCostume;
                var costumeModel = costumeItemCollection.FindByMstCostume (mstCostume);
                var acquired = costumeModel.AmountOfColor (order.Products [i].MstCostumeColor);
                var needed = order.Products [i].Amount;
                if (acquired < needed) {
                    consumptionItemList[i].CheckIcon.SetActive(false);
                    consumptionItemList[i].NumLabel.text = "[ff0000]" + (acquired) + "[-]" + "/" + needed;
                } else {
                    consumptionItemList[i].CheckIcon.SetActive(true);
                    consumptionItemList[i].NumLabel.text = (acquired) +"/" + needed;
                }
                consumptionItemList[i].SetIcon(mstCostume, order.Products[i].MstCostumeColor);
            } else {
                consumptionItemList[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// During a king-order campaign the label shows both the base rank points and the campaign
    /// value that Game.Evt derives from them.
    /// </summary>
    void SetKingOrderRankPointLabel()
    {        
        var value = orderModel.Mst.RankPoint;
        if (Game.Evt.IsKingOrderFever) {
            var fever = Game.Evt.GetCampaignRankPoint(value);
            rewardRank.text = Localization.Format ("OrderBoardDetail.KingOrder.RewardRankPoint.Fever", value, fever);
        } else {
            rewardRank.text = Localization.Format ("OrderBoardDetail.KingOrder.RewardRankPoint", value);
        }
    }
	/// <summary>
	/// Compares the base reward at the user's rank level with the points actually gained. Example:
	/// base 100 and gained 120 picks the Upper key with both numbers, gained 80 picks Lower, and
	/// equal values show only the base.
	/// </summary>
	void SetPrincessOrderRankPointLabel()
    {        
        var model = orderModel as PrincessOrderModel;
        var level = Game.User.Rank.Level;
        if (model.RewardRankPointBase (level) < model.GainedRankPoint (level)) {
            rewardRank.text = Localization.Format ("OrderBoardDetail.PrincessOrder.RewardRankPoint.Upper", model.RewardRankPointBase (level), model.GainedRankPoint (level));
        } else if (model.RewardRankPointBase (level) > model.GainedRankPoint (level)) {
            rewardRank.text = Localization.Format ("OrderBoardDetail.PrincessOrder.RewardRankPoint.Lower", model.RewardRankPointBase (level), model.GainedRankPoint (level));
        } else {
            rewardRank.text = Localization.Format ("OrderBoardDetail.PrincessOrder.RewardRankPoint", model.RewardRankPointBase (level));
        }
    }
    /// <summary>
    /// During a money campaign the label shows the base money and the campaign amount; otherwise it
    /// shows the base alone.
    /// </summary>
    void SetMoneyLabel(){        
        var value = orderModel.Mst.Money;
        if (Game.Evt.IsOrderFever) {            
            var fever = Game.Evt.GetCampaignMoney(value);
            rewardMoney.text = Localization.Format("OrderBoardDetail.RewardMoney.Fever", value, fever);
        } else {
            rewardMoney.text = Localization.Format("OrderBoardDetail.RewardMoney", value);
        }
    }

    /// <summary>
    /// Mirrors SetMoneyLabel, using the exp campaign flag and the exp point value.
    /// </summary>
    void SetExpPointLabel(){
        var value = orderModel.Mst.ExpPoint;
        if (Game.Evt.IsExpOrderFever) {            
            var fever = Game.Evt.GetCampaignExpPoint(value);
            rewardExp.text = Localization.Format("OrderBoardDetail.RewardExp.Fever", value, fever);
        } else {
            rewardExp.text = Localization.Format("OrderBoardDetail.RewardExp", value);
        }
    }

}

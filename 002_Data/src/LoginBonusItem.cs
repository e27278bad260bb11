/*
 * One day cell of a login bonus calendar. Initialize marks the day as received when its number is
 * below the current day, passes the unreceived state to the reward item, and shows the number in
 * either the today label or the normal label. Holding the cell opens a detail popup for the reward
 * under the nearest parent BaseUI; releasing or dragging closes it. The two SetActive methods hide
 * or show the reward and choose between the received stamp and the block overlay.
 */
using UnityEngine;
using Model;

public class LoginBonusItem : MonoBehaviour 
{
    [SerializeField]
    LoginBonusRewardItem rewardItem;
    [SerializeField]
    UILabel todayNumberlabel;
    [SerializeField]
    UILabel numberlabel;
    [SerializeField]
    GameObject stamp;
    [SerializeField]
    GameObject block;
    [SerializeField]
    Transform detailPos;

    int dayNumber;
    /// <summary>
    /// True only for days before the current day; the current day itself counts as not yet
    /// received.
    /// </summary>
    bool isGetted;
    LoginBonusRewardBase rwd;
    BaseUI detailUI;
    BaseUI detailRootUI;

    public int DayNumber 
    { 
		get { return dayNumber; }
	}

    public void Initialize(LoginBonusRewardBase rwd, int currentDay)
    {
        this.rwd = rwd;
        // Example: a day 3 reward with currentDay 5 is received; with currentDay 3 it is not.
        isGetted = rwd.DayNumber < currentDay;
        rewardItem.Initialize(rwd, !isGetted);
        // The int overload only sets the labels, using the reward's own day number.
        Initialize(rwd.DayNumber, currentDay);
    }

	private void Initialize(int dayNumber, int currentDay)
	{
        this.dayNumber = dayNumber;
		// Exactly one of the two labels is visible; both get the same text, so only visibility
		// differs.
		bool isToday = dayNumber == currentDay;
		todayNumberlabel.gameObject.SetActive(isToday);
        numberlabel.gameObject.SetActive(!isToday);
		string number = dayNumber.ToString();
		todayNumberlabel.text = number;
		numberlabel.text = number;
	}

	public void SetActiveRewardItem(bool isActive, bool forceGetted = false)
	{
        rewardItem.SetItemActive(isActive);
        // The stamp shows only while the reward item is hidden and the day is received, or the
        // caller forces it, e.g. for the day just claimed.
        stamp.SetActive(!isActive && (isGetted || forceGetted));
	}

	public void SetActiveSpecialRewardItem(bool isActive, bool isBlock = false)
	{
		rewardItem.SetItemActive(isActive);
		stamp.SetActive(false);
		// The block overlay appears only when the item is hidden and isBlock is passed; showing
		// the item always removes it.
		block.SetActive(isActive ? false : isBlock);

	}

    /// <summary>
    /// The press handler: pressing down opens the popup and releasing closes it, so the detail is
    /// visible only while held.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            OpenDetailUI();
        }
        else
        {
            if (detailUI != null)
            {
                detailUI.Close();
            }
        }
    }

    /// <summary>
    /// Dragging closes the popup, so scrolling the calendar does not leave it open.
    /// </summary>
    void OnDrag()
    {
        if(detailUI != null)
        {
            detailUI.Close();
        }
    }

    public void OpenDetailUI()
    {
        // Returns while a popup reference is held, so repeated presses do not stack popups.
        if(detailUI != null)
        {
            return;
        }

        if(detailRootUI == null)
        {
            // The parent lookup runs once and is cached for later opens.
            detailRootUI = this.GetComponentInParent<BaseUI>();
        }

        switch(rwd.RewardCategory)
        {
            case LoginBonusRewardCategory.Item:
                // RewardId is read with Value, so an Item reward must carry an id.
                MstItem item = MstItem.FindById(rwd.RewardId.Value);

                // Ability and skill items use the parameter-up detail; every other item uses the
                // inventory detail.
                if(item.IsAbilityItem || item.IsSkillItem)
                {
                    detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParamUpItemDetailUI>();
                    detailRootUI.AddChild(detailUI, true);
                    ((ParamUpItemDetailUI)detailUI).Initialize(item, detailPos, Vector3.zero);
                    // Sorting order 10 draws the popup above panels with a lower order.
                    detailUI.MainPanel.sortingOrder = 10;
                    detailUI.Open();
                }
                else
                {
                    detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>();
                    detailRootUI.AddChild(detailUI, true);
                    ((InventoryItemDetailUI)detailUI).Initialize(item, detailPos, Vector3.zero);
                    detailUI.MainPanel.sortingOrder = 10;
                    detailUI.Open();
                }

                break;
            case LoginBonusRewardCategory.Costume:
                // Costume rewards need both RewardId for the costume and RewardSubId for its
                // colour.
                MstCostume costume = Game.Mst.Costumes.FetchById(rwd.RewardId.Value);
                detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>();
                detailRootUI.AddChild(detailUI, true);

                // 表示する詳細がコーデ無しの衣装の場合、showTypeはDescriptionとする
                var showType = CostumeDetailView.ShowType.Description;
                ((CostumeDetailView)detailUI).Initialize(costume, detailPos, showType);

                ((CostumeDetailView)detailUI).offset = new Vector3(0, 82, 0);
                detailUI.MainPanel.sortingOrder = 10;
                detailUI.Open();

                // The colour is looked up after Open, and the mannequin preview then opens with
                // that costume and colour.
                MstCostumeColor mstCostumeColor = Game.Mst.CostumeColors.FetchById(rwd.RewardSubId.Value);

                ((CostumeDetailView)detailUI).OpenMannequinPanel(costume, mstCostumeColor);

                break;
        }

    }
}

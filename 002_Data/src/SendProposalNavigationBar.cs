/*
 * A navigation bar showing how many workers live in the player's house against its capacity. When
 * the house has been expanded, the bonus capacity is counted in and shown as well.
 */
using UnityEngine;

public class SendProposalNavigationBar : UINavigationBar
{
	[SerializeField]
	private UILabel myhouseCapacityLabel;

	public override void UpdateView()
	{
		int count = SingletonBehaviour<AvatarManager>.Instance.Workers.Count;
		int capacity = SingletonBehaviour<FacilityManager>.Instance.MyHouse.Model.Capacity;
		if (Game.User.IsHouseExpanded)
		{
			int amount = Game.Mst.Config.HouseBonusExpansion.amount;
			int expandedCapacity = capacity + amount;
			// The full-count format is used once count reaches the expanded limit. Example:
			// capacity 10 with bonus 5 and 15 workers shows the full format, while 14 workers
			// shows a plain "14".
			string countText = (count < expandedCapacity) ? count.ToString() : Localization.Format("SendProposalNavigationBar.MyHouseFullCount", count);
			// The label receives the base capacity and the bonus separately rather than their sum.
			myhouseCapacityLabel.text = Localization.Format("SendProposalNavigationBar.MyHouseExpandedCount", countText, capacity, amount);
		}
		else
		{
			// Without the expansion, the full-count format is used once count reaches the base
			// capacity.
			string countText = (count < capacity) ? count.ToString() : Localization.Format("SendProposalNavigationBar.MyHouseFullCount", count);
			myhouseCapacityLabel.text = Localization.Format("SendProposalNavigationBar.MyHouseCount", countText, capacity);
		}
	}
}

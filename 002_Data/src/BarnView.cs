/*
 * Supplies the barn facility, the user's barn items and their count to the shared simple inventory
 * view, which draws and refreshes them.
 */
using System.Collections.Generic;
using Tutorial;

public class BarnView : SimpleInventoryViewBase
{
	protected override FacilityModel Facility
	{
		get { return Game.User.Facilities.Barn; }
	}

	protected override System.Collections.Generic.List<ItemModel> items
	{
		get { return Game.User.Items.BarnItems(); }
	}

	protected override int itemCount
	{
		get { return Game.User.Items.BarnCount(); }
	}

}

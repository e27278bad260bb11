/*
 * Supplies the shared simple inventory view with the player's silo facility, its item count and
 * its item list, each read on every access.
 */
using System.Collections.Generic;


/// <summary>
/// サイロの中身を表示するビュー
/// </summary>
public class SiloView : SimpleInventoryViewBase
{
	protected override FacilityModel Facility
	{
		get
		{
			return Game.User.Facilities.Silo;
		}
	}

	protected override int itemCount
	{
		get
		{
			return Game.User.Items.SiloCount();
		}
	}

	protected override List<ItemModel> items
	{
		get
		{
			return Game.User.Items.SiloItems();
		}
	}
}

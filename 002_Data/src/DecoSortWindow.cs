/*
 * A modal window for editing the shop's decoration filter and sort order. All edits go into a
 * private copy of the caller's SortInfo, and only the decision button writes them back and
 * notifies onDecision. Kind filters map directly to toggles. The four sort toggles behave as one
 * choice driven by copyInfo.type, and the series is picked from a dropdown. A halftone overlay
 * behind the window closes it without applying anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecoSortWindow : BaseUI
{
	[SerializeField]
	private UIToggle decoToggle;

	[SerializeField]
	private UIToggle trophyToggle;

	[SerializeField]
	private UIToggle floorToggle;

	[SerializeField]
	private UIToggle fenceToggle;

	[SerializeField]
	private UIToggle defaultToggle;

	[SerializeField]
	private UIToggle usedToggle;

	[SerializeField]
	private UIToggle getToggle;

	[SerializeField]
	private UIToggle getDescToggle;

	[SerializeField]
	private UILabel seriesLabel;

	[SerializeField]
	private Color seriesSelectedColor;

	[SerializeField]
	private Color seriesNotSelectColor;

	[SerializeField]
	private Transform sortDropDownListPos;

	private string originMessage = string.Empty;

	/// <summary>
	/// originInfo is the caller's object and is written only in OnDecision. Closing any other way
	/// leaves it untouched.
	/// </summary>
	private ShopDecorator.SortInfo originInfo;

	private ShopDecorator.SortInfo copyInfo;

	private Halftone halftone;

	public Action<ShopDecorator.SortInfo> onDecision;

	public void Initialize(ShopDecorator.SortInfo info)
	{
		originInfo = info;
		copyInfo = new ShopDecorator.SortInfo();
		copyInfo.Update(originInfo);
		// The localized placeholder is fetched once and cached across reinitialisations.
		if (string.IsNullOrEmpty(originMessage))
		{
			originMessage = Localization.Get("UI.Ingame.Shop.ShopSort.DecoSortWindow.SortLabel");
		}
		decoToggle.value = copyInfo.isDeco;
		trophyToggle.value = copyInfo.isTrophy;
		floorToggle.value = copyInfo.isFloor;
		fenceToggle.value = copyInfo.isFence;
		// A negative seriesId means no series filter. The label then shows the placeholder in the
		// not-selected colour.
		if (copyInfo.seriesId >= 0)
		{
			seriesLabel.text = Game.Mst.Series.Find((Model.MstSeries i) => i.Id == info.seriesId).Name;
			seriesLabel.color = seriesSelectedColor;
		}
		else
		{
			seriesLabel.text = originMessage;
			seriesLabel.color = seriesNotSelectColor;
		}
		SortToggleAllChenge();
		// The overlay is created only on the first Initialize. It sits one depth below this window
		// and one render queue above the shop, and is parented to the window.
		if (halftone == null)
		{
			halftone = SingletonBehaviour<UIManager>.Instance.GenerateUI<Halftone>();
			halftone.BaseDepth = base.BaseDepth - 1;
			halftone.BaseRenderQueue = IngameController.Instance.IngameUIRoot.Shop.BaseRenderQueue + 1;
			halftone.OnClicked = delegate
			{
				Close();
			};
			halftone.transform.parent = base.transform;
			halftone.Open();
		}
	}

	/// <summary>
	/// Keeps the four sort toggles in step with copyInfo.type, so exactly one shows as on.
	/// </summary>
	private void SortToggleAllChenge()
	{
		defaultToggle.value = copyInfo.type == ShopDecorator.SortType.Default;
		usedToggle.value = copyInfo.type == ShopDecorator.SortType.Use;
		getToggle.value = copyInfo.type == ShopDecorator.SortType.Get;
		getDescToggle.value = copyInfo.type == ShopDecorator.SortType.GetDesc;
	}

	public void OnDecoToggle()
	{
		copyInfo.isDeco = decoToggle.value;
	}

	public void OnTrophyToggle()
	{
		copyInfo.isTrophy = trophyToggle.value;
	}

	public void OnFloorToggle()
	{
		copyInfo.isFloor = floorToggle.value;
	}

	public void OnFenceToggle()
	{
		copyInfo.isFence = fenceToggle.value;
	}

	/// <summary>
	/// Only a toggle turning on changes the type. A toggle turning off is reset from the unchanged
	/// type, so the choice can never become empty.
	/// </summary>
	public void OnDefaultToggle()
	{
		if (defaultToggle.value)
		{
			copyInfo.type = ShopDecorator.SortType.Default;
		}
		SortToggleAllChenge();
	}

	public void OnUsedtToggle()
	{
		if (usedToggle.value)
		{
			copyInfo.type = ShopDecorator.SortType.Use;
		}
		SortToggleAllChenge();
	}

	public void OnGetToggle()
	{
		if (getToggle.value)
		{
			copyInfo.type = ShopDecorator.SortType.Get;
		}
		SortToggleAllChenge();
	}

	public void OnGetDescToggle()
	{
		if (getDescToggle.value)
		{
			copyInfo.type = ShopDecorator.SortType.GetDesc;
		}
		SortToggleAllChenge();
	}

	/// <summary>
	/// The edits are copied into the caller's object, and then copyInfo itself is passed to the
	/// callback.
	/// </summary>
	public void OnDecision()
	{
		originInfo.Update(copyInfo);
		if (onDecision != null)
		{
			onDecision(copyInfo);
		}
		Close();
	}

	/// <summary>
	/// Initialize would replace originInfo with the fresh defaults, so the caller's object is kept
	/// and restored. The defaults reach the caller only if OnDecision follows.
	/// </summary>
	public void OnReset()
	{
		ShopDecorator.SortInfo keepInfo = originInfo;
		Initialize(new ShopDecorator.SortInfo());
		originInfo = keepInfo;
	}

	public void OnSeriesButton()
	{
		DropDownList droplist = SingletonBehaviour<UIManager>.Instance.GenerateUI<DropDownList>("ShopSortDropDownList");
		droplist.Initialize(sortDropDownListPos.position, -1);
		List<Model.MstSeries> havingMstSeriesList = ShopDecorator.GetHavingMstSeriesList();
		// Null entries are dropped before their Id and Name are read.
		havingMstSeriesList.RemoveAll((Model.MstSeries s) => s == null);
		havingMstSeriesList.ForEach(delegate(Model.MstSeries i)
		{
			droplist.AddItem(i.Id, i.Name);
		});
		// A choice edits only copyInfo and the label.
		droplist.onSelectValue = delegate(int id)
		{
			seriesLabel.text = Game.Mst.Series.Find((Model.MstSeries i) => i.Id == id).Name;
			copyInfo.seriesId = id;
			seriesLabel.color = seriesSelectedColor;
		};
		droplist.Open(false);
	}

	/// <summary>
	/// The overlay is closed along with the window.
	/// </summary>
	public override void Close(bool animation)
	{
		if (halftone != null)
		{
			halftone.Close();
		}
		base.Close(animation);
	}
}

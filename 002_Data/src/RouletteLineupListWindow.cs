using UnityEngine;

/// <summary>
/// Window that hosts the lineup view over all active crystal roulettes.
/// </summary>
public class RouletteLineupListWindow : WindowUI
{
	RouletteLineupListView view;

	public void Initialize()
	{
		view = SingletonBehaviour<UIManager>.Instance.GenerateUI<RouletteLineupListView>();

		SetRootUI(view);

		view.Initialize(OprRoulette.ActiveCrystalRoulettes);
	}

	public override void Open(bool animation)
	{
		base.Open(animation);

		// 拡大前描画時の DrawCall 増加を防ぐ為に、拡大表示時に更新を行う
		if (view != null)
		{
			view.RefreshListItems();
		}
	}

	public override void OnCloseButtonClicked()
	{
		// The close button marks the close as Destroy, unlike the Disable close used when a
		// roulette opens.
		this.closeAction = BaseUI.CloseType.Destroy;
		base.OnCloseButtonClicked();
	}
}

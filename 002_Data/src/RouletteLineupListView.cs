/*
 * Lists crystal roulettes by tab category and fades in first time icons on the tabs. Initialize
 * fires the start-active tab's click handlers, selects Newie, records the icons' starting
 * positions, hides the icons and then builds the list. Each category that holds an unplayed sale
 * roulette gets its icon clamped inside the screen and a fade-in queued in onAppearedList.
 * OnViewAppeared plays and empties that queue when the window, or this view, reports it has
 * appeared. Selecting an item or the bookmark hands over to a RouletteWindow and closes the parent
 * window with Disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RouletteLineupListView : BaseUI
{
	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject tabRoot;

	[SerializeField]
	private GameObject newieFirstTimeIcon;

	[SerializeField]
	private GameObject limitedFirstTimeIcon;

	[SerializeField]
	private GameObject standardFirstTimeIcon;

	private OprRoulette.Category currentCategory;
	private List<OprRoulette> oprRoulettes;
	/// <summary>
	/// Rows of the current tab only; emptied and refilled on every rebuild and refreshed on Resume.
	/// </summary>
	private List<RouletteLineupListItem> items = new List<RouletteLineupListItem>();

	/// <summary>
	/// Starting local positions recorded in Initialize, used to undo clamping when a tween
	/// finishes.
	/// </summary>
	private Vector3 newieFirstTimeIconPos;
	private Vector3 limitedFirstTimeIconPos;
	private Vector3 standardFirstTimeIconPos;

	/// <summary>
	/// Fade-ins waiting for the appear event; each runs once and is then removed.
	/// </summary>
	private List<Action> onAppearedList = new List<Action>();

	public void Initialize(List<OprRoulette> oprRoulettes)
	{
		this.oprRoulettes = oprRoulettes;

		UIToggle[] categories = tabRoot.GetComponentsInChildren<UIToggle>(true);
		// At least one tab toggle must have startsActive set, otherwise activeToggle is null and
		// GetComponent throws.
		UIToggle activeToggle = Array.Find(categories, t => t.startsActive);
		UIButton button = activeToggle.GetComponent<UIButton>();
		EventDelegate.Execute(button.onClick);
		// Set after the click handlers run, so the list starts on Newie whatever they changed.
		currentCategory = OprRoulette.Category.Newie;

		// Read before InitializeFirstTimeIcons can shift the icons, so these are the unclamped
		// positions.
		newieFirstTimeIconPos = newieFirstTimeIcon.transform.localPosition;
		limitedFirstTimeIconPos = limitedFirstTimeIcon.transform.localPosition;
		standardFirstTimeIconPos = standardFirstTimeIcon.transform.localPosition;

		InitializeFirstTimeIcons();
		UpdateView();
	}
	
	private void InitializeFirstTimeIcons()
	{
		Action<GameObject> disableRendering = (icon) =>
		{
			// 初期状態は非アクティブ状態にした方がダイナミックバッチ回避の妙案とかありそうな予感がしつつも浮かんでこない。
			foreach( UIWidget widget in icon.GetComponentsInChildren<UIWidget>(true) )
			{
				// Alpha zero on every widget, inactive ones included, keeps the icons invisible
				// until the queued TweenAlpha raises them to 1 over half a second.
				Color color = widget.color;
				color.a = 0.0f;
				widget.color = color;
			}
		};
		disableRendering( newieFirstTimeIcon );
		disableRendering( limitedFirstTimeIcon );
		disableRendering( standardFirstTimeIcon );

		// When this view is the top UI under a RouletteLineupListWindow, the window's appear event
		// triggers the fade-ins; otherwise this view's own event does.
		RouletteLineupListWindow window = navigation.TopUI == this ? navigation.BaseUI as RouletteLineupListWindow : null;
		if( window != null )
		{
			window.OnAppeared = OnViewAppeared;
		}
		else
		{
			this.OnAppeared = OnViewAppeared;
		}

		var visibleRoulettes = new List<OprRoulette>();

		// Uses the active crystal roulettes rather than the list given to Initialize, skipping any
		// whose sale the user has played.
		foreach( OprRoulette roulette in OprRoulette.ActiveCrystalRoulettes )
		{
			// プレイ済みの物は最初のセール対象ではありません。
			if( Game.User.IsPlayedRouletteSale( roulette ) ) continue;

			visibleRoulettes.Add( roulette );
		}

		if( visibleRoulettes.Exists( r => r.ContainsCategory( OprRoulette.Category.Newie ) ) )
		{
			ConstrainsFirstTimeIconPosition(newieFirstTimeIcon);
			SetTweenToFirstTimeIcon(newieFirstTimeIcon);
		}
		if( visibleRoulettes.Exists( r => r.ContainsCategory( OprRoulette.Category.Limited ) ) )
		{
			ConstrainsFirstTimeIconPosition(limitedFirstTimeIcon);		
			SetTweenToFirstTimeIcon(limitedFirstTimeIcon);
		}
		if( visibleRoulettes.Exists( r => r.ContainsCategory( OprRoulette.Category.Standard ) ) )
		{
			ConstrainsFirstTimeIconPosition(standardFirstTimeIcon);
			SetTweenToFirstTimeIcon(standardFirstTimeIcon);
		}
	}
	
	private void ConstrainsFirstTimeIconPosition(GameObject icon)
	{
		// 飛び出すアイコン
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(icon.transform, false);

		Vector3 localWindowScale = tabRoot.transform.localScale;
		Vector3 tweenedWorldPosition = Vector3.Scale(localWindowScale, icon.transform.position);
		Vector3 screenPosition = SingletonBehaviour<UIManager>.Instance.Camera.WorldToScreenPoint(tweenedWorldPosition);
		// leftXPos is the icon's left edge on screen: the window scale times the bounds' minimum
		// x, plus the screen x of the scaled position.
		float leftXPos = (localWindowScale.x * bounds.min.x) + screenPosition.x;

		// Only a negative edge moves the icon: a leftXPos of -12 moves it 12 to the right, while 0
		// or more leaves it in place.
		float extendedPixels = (0.0f <= leftXPos) ? 0.0f : Mathf.Abs(leftXPos);

		// 飛び出すオブジェクトの親は画面中央なので、アイコン自体の初期 x 座標位置を修正して、はみ出さないように画角内に押さえ付ける。
		Vector3 localPosition = icon.transform.localPosition;
		localPosition.x += extendedPixels;
		icon.transform.localPosition = localPosition;
	}

	private void SetTweenToFirstTimeIcon(GameObject icon)
	{
		// View がアクティブになり、Window 拡大が完了して位置調整がなされたタイミングで Tween を再生したい気持ちです。
		onAppearedList.Add
		(
			() => TweenAlpha.Begin( icon, 0.5f, 1.0f )
		);
	}

	/// <summary>
	/// Clearing after the run means a later appear event plays nothing until
	/// InitializeFirstTimeIcons queues the tweens again.
	/// </summary>
	private void OnViewAppeared()
	{
		foreach( Action action in onAppearedList )
		{
			if( action != null ) action();
		}
		onAppearedList.Clear();
	}

	public override void Resume( bool animation )
	{
		base.Resume( animation );

		// Redraws the existing rows so their sale badges and banners are current on resume.
		items.ForEach(i => i.Refresh());
	}

	public void RefreshListItems()
	{
		items.ForEach(i => i.Refresh());
		// Icons are hidden again and their fade-ins queued for the next appear event; the window's
		// Open calls this method.
		InitializeFirstTimeIcons();
	}

	public void OnTapNewieTab()
	{
		// Tapping the current tab returns early and keeps the list as is.
		if (currentCategory == OprRoulette.Category.Newie)
		{
			return;
		}

		currentCategory = OprRoulette.Category.Newie;

		UpdateView();
	}

	public void OnTweenFinishedNewie()
	{
		// Starts from the recorded position so the clamp is computed from the original spot rather
		// than a previously shifted one.
		newieFirstTimeIcon.transform.localPosition = newieFirstTimeIconPos;
		ConstrainsFirstTimeIconPosition( newieFirstTimeIcon );
	}

	public void OnTapLimitedTab()
	{
		if (currentCategory == OprRoulette.Category.Limited)
		{
			return;
		}

		currentCategory = OprRoulette.Category.Limited;

		UpdateView();
	}

	public void OnTweenFinishedLimited()
	{
		limitedFirstTimeIcon.transform.localPosition = limitedFirstTimeIconPos;
		ConstrainsFirstTimeIconPosition( limitedFirstTimeIcon );
	}

	public void OnTapStandardTab()
	{
		
		if (currentCategory == OprRoulette.Category.Standard)
		{
			return;
		}

		currentCategory = OprRoulette.Category.Standard;

		UpdateView();
	}

	public void OnTweenFinishedStandard()
	{
		standardFirstTimeIcon.transform.localPosition = standardFirstTimeIconPos;
		ConstrainsFirstTimeIconPosition( standardFirstTimeIcon );
	}

	private void UpdateView()
	{
		items.Clear();

		Util.DeleteAllChildren(grid.transform);

		List<OprRoulette> filteredRoulettes = oprRoulettes.FindAll(r => r.ContainsCategory(currentCategory));
		// Sorts by display order for the current category, highest first: orders 3 and 7 list 7
		// before 3.
		filteredRoulettes.Sort( (l, r) => r.GetDisplayOrder( currentCategory ) - l.GetDisplayOrder( currentCategory ) );

		for (int idx = 0; idx < filteredRoulettes.Count; ++idx)
		{
			var lineup = itemPrefab.InstantiateTo<RouletteLineupListItem>(grid.transform);

			// もう並び順を明示的に変更する物は無いのでこの手段で OK です。
			lineup.gameObject.name = string.Format( "{0:D4}_{1}", idx, lineup.gameObject.name );

			lineup.Initialize(filteredRoulettes[idx]);
			lineup.onTap = OnSelect;
			items.Add(lineup);
		}

		// Reposition runs at once and the scroll view returns to its start, so a new tab begins at
		// its first item.
		grid.repositionNow = true;
		grid.Reposition();

		scrollView.ResetPosition();
	}

	private void OnSelect(OprRoulette roulette)
	{
		// The base UI must be a RouletteLineupListWindow, otherwise parent is null and setting
		// closeAction throws.
		RouletteLineupListWindow parent = navigation.BaseUI as RouletteLineupListWindow;
		RouletteWindow rouletteWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteWindow>();
		rouletteWindow.InitializeForCrystal(roulette, parent);
		// Marked as Disable before closing so it stays alive as a handoff to the roulette window, not
		// as a plain pop.
		parent.closeAction = BaseUI.CloseType.Disable;
		parent.Close();
	}

	public void OnSelectBookmark()
	{
		// Without an active ticket roulette a message is shown and no tutorial or window follows.
		if (OprRoulette.ActiveTicketRoulette == null)
		{
			string message = Localization.Get("RouletteLineupListView.NoTicketRoulette");
			AvatarConfirmWindow.GenerateOKAsButler(message);
			return;
		}

		var category = SupplementalTutorialModel.Categories.TicketRoulette;

		// The handoff runs inside the tutorial callback and reads navigation only when that
		// callback runs.
		SingletonBehaviour<TutorialManager>.Instance.Insert(category, () =>
		{
			RouletteLineupListWindow parent = navigation.BaseUI as RouletteLineupListWindow;
			RouletteWindow rouletteWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteWindow>();
			rouletteWindow.InitializeForTicket(parent);
			parent.closeAction = BaseUI.CloseType.Disable;
			parent.Close();
		}, true);
	}
}

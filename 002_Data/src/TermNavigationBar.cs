/// <summary>
/// 10972: [卵配達]ナビゲーションバー修正
/// </summary>
using UnityEngine;

/// <summary>
/// Adds a start–end period label under the usual navigation bar title.
/// </summary>
public class TermNavigationBar : UITitleNavigationBar
{
	/// <summary>
	/// ロビー遷移用の期間を表示するラベル
	/// </summary>
	[SerializeField] UILabel termLabel;
	
	private GameTime startAt;
	private GameTime endAt;

	/// <summary>
	/// Stores the title and period first, because UpdateView reads all three.
	/// </summary>
	public void SetTitle(string title, GameTime startAt, GameTime endAt)
	{
		this.title = title;
		this.startAt = startAt;
		this.endAt = endAt;
		this.UpdateView();
	}

	public override void UpdateView()
	{
		base.UpdateView();
		// Both times use "M/d H:mm", so for example the fifth of March at 9:05 is shown as 3/5
		// 9:05.
		termLabel.text = Localization.Format("NavigationBar.Term", startAt.ToString("M/d H:mm"), endAt.ToString("M/d H:mm"));
	}
}

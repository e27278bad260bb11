/*
 * Base for church selection screens; OnBackButton steps back only when a navigation is attached.
 */
using UnityEngine;

/// <summary>
/// 教会で使うスキルを選択するUIの基底。
/// 
/// アバター用のにプロフィール用のを作ってはいるけど、共通項目がThanksGiveのスキルだけなので
/// ほぼ使っていない。
/// </summary>
public class ChurchSelectUI : BaseUI
{
	public UILabel titleLabel;

	public void OnBackButton()
	{
		if (navigation != null)
			navigation.Back(true);
	}
}

/*
 * Shows a policy title and text in a scroll view; Initialize sets both labels, refits the text
 * collider to the new content and resets the scroll position.
 */
using UnityEngine;

public class PolicyWindow : WindowUI
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel contentsLabel;

	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(string title, string policy)
	{
		titleLabel.text = title;
		contentsLabel.text = policy;
		NGUITools.UpdateWidgetCollider(contentsLabel.gameObject);
		scrollView.ResetPosition();
	}
}

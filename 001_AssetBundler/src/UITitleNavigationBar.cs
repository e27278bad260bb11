/*
 * Navigation bar that stores a title and shows it on its label straight away.
 */
using UnityEngine;

public class UITitleNavigationBar : UINavigationBar
{
	[SerializeField]
	private UILabel titleLabel;

	protected string title;

	public void SetTitle(string title)
	{
		this.title = title;
		UpdateView();
	}

	public override void UpdateView()
	{
		titleLabel.text = title;
	}
}

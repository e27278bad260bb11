/*
 * Base error window: shows the error text, an optional "Code: n" line and a butler avatar; detail
 * is unused here and left to subclasses.
 */
using UnityEngine;

public class ErrorWindow : WindowUI
{
	[SerializeField]
	protected UILabel errorLabel;

	[SerializeField]
	private UIAvatarView avatarView;

	[SerializeField]
	private UILabel codeLabel;

	public virtual void Initialize (string error, string detail, int? code = null)
	{
		errorLabel.text = error;

		if(this.codeLabel != null)
		{
			this.codeLabel.text = code == null ? string.Empty : "Code: " + code.Value;
		}

		if(avatarView != null)
		{
			avatarView.Load(DummyAvatarModelFactory.Butler(), null);
		}
	}

	public void OnOKButton()
	{
		Close();
	}
}

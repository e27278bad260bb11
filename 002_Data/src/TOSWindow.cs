/*
 * A terms-of-service window. Start downloads the terms as text and shows it. The agree button
 * stays disabled until the text has arrived and the window's appear animation has finished.
 * Agreeing closes the window, disagreeing returns to the title scene, and the link button opens
 * the privacy policy page.
 */
using System;
using System.Collections;
using ZaldeTia;
using UnityEngine;

public class TOSWindow : WindowUI
{
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UILabel text;

	[SerializeField]
	private UIButton okButton;

	private bool animated;

	public void Start()
	{
		StartCoroutine(LoadTermsOfService());
	}

	private IEnumerator LoadTermsOfService()
	{
		// Kept disabled so the user cannot agree before the terms are shown.
		okButton.isEnabled = false;
		Uri url = new Uri(OfficialSite.TermOfServiceURL);
		string textData = null;
		new HTTPRequest(url, HTTPMethods.Get, null, delegate(HTTPResponse res)
		{
			textData = res.DataAsText;
			scrollView.ResetPosition();
		}, delegate(HTTPErrorResponse res)
		{
			// A failed download throws instead of setting textData, so the loop below keeps
			// waiting and the agree button stays disabled.
			throw new Exception("Failed to load" + res.Request.FullUrl());
		}).Send();
		// Polls once per frame until the response callback has stored the text.
		while (textData == null)
		{
			yield return null;
		}
		text.text = textData;
		// The collider is resized to fit the new text so the scroll view can still be dragged over
		// the whole text.
		NGUITools.UpdateWidgetCollider(text.gameObject);
		// Waits for OnAppear, because the text may arrive before the appear animation has
		// finished.
		while (!animated)
		{
			yield return null;
		}
		okButton.isEnabled = true;
	}

	protected override void OnAppear()
	{
		base.OnAppear();
		// Signals the coroutine that the window has fully appeared.
		animated = true;
	}

	public void OnAgreeButton()
	{
		Close();
	}

	public void OnDisagreeButton()
	{
		SceneController.Current.ReturnToTitle();
	}

	public void OnLinkButton()
	{
		Application.OpenURL(OfficialSite.PrivacyPolicyURL);
	}
}

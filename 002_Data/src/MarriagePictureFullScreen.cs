/*
 * Shows a marriage picture full screen. It animates the picture from a start position and scale to
 * the centre at screen-fit scale while the backdrop fades in, and reverses this on close.
 * Initialize must run before Open, because it creates the MarriagePictureView child that the
 * animation moves and scales. OnTap closes the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarriagePictureFullScreen : BaseUI
{
	const float openAnimSeconds = 0.2f;
	const float closeAnimSeconds = 0.2f;

	[SerializeField] UISprite background;

	MarriagePictureView view;
	Vector2 startPos;
	float startScale;
	float fullViewScale;

	public void Initialize(AvatarModel avatar, Vector2 startPos, float startScale)
	{
		this.startPos = startPos;
		this.startScale = startScale;
		// The view is created only on the first call. Later calls update the start position and
		// scale but keep the avatar shown first.
		if (view == null) {
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<MarriagePictureView>();
			view.Initialize(avatar);
			AddChild(view);
			fullViewScale = view.GetScreenScale();
		}

		// Depth and render queue are taken fresh on each call so the screen draws above what is
		// already open.
		BaseDepth = NextUnusedPanelDepth();
		if (this.mainPanel.renderQueue == UIPanel.RenderQueue.Automatic) {
			BaseRenderQueue = NextUnusedRenderQueue();
		}
	}

	public override void Open(bool animation)
	{
		if ((this == null) || (this.gameObject == null)) {
			return;
		}

		this.gameObject.SetActive(true);

		LockUI();

		WillAppear();

		if (animation) {
			StartCoroutine(OpenAnimation());
		} else {
			OnAppear();
		}

		if (this.MainPanel != null) {
			this.MainPanel.Refresh();
		}
	}

	public override void Close(bool animation)
	{
		temporaryClose = false;

		// The screen is removed from navigation even when its object is already gone.
		if (navigation != null) {
			navigation.RemoveUI(this);
		}

		if ((this == null) || (this.gameObject == null)) {
			return;
		}

		LockUI();

		WillDisappear();

		LockButtons();

		if (animation) {
			StartCoroutine(CloseAnimation());
		} else {
			OnDisappear();
		}

		if (this.MainPanel != null) {
			MainPanel.Refresh();
		}
	}

	private IEnumerator OpenAnimation()
	{
		isAnimating = true;

		float remainTime = openAnimSeconds;
		while (remainTime > 0.0f) {
			// t rises from 0 to 1 over 0.2 s; for example, after 0.1 s it is 0.5, halfway from the
			// start to the centre.
			float t = Mathf.Clamp(1.0f - remainTime / openAnimSeconds, 0.0f, 1.0f);
			SetAlpha(Mathf.Lerp(0.0f, 1.0f, t));
			SetPosition(Vector2.Lerp(startPos, Vector2.zero, t));
			SetScale(Mathf.Lerp(startScale, fullViewScale, t));

			remainTime -= Time.deltaTime;
			yield return null;
		}

		// The loop ends before t reaches exactly 1, so the final values are set explicitly before
		// OnAppear.
		SetAlpha(1.0f);
		SetPosition(Vector2.zero);
		SetScale(fullViewScale);
		OnAppear();
	}

	private IEnumerator CloseAnimation()
	{
		isAnimating = true;

		float remainTime = closeAnimSeconds;

		while (remainTime > 0.0f) {
			// Here t falls from 1 toward 0, so the same lerps run in reverse, from full scale at
			// the centre back toward startPos and startScale.
			float t = Mathf.Clamp(remainTime / closeAnimSeconds, 0.0f, 1.0f);
			SetAlpha(Mathf.Lerp(0.0f, 1.0f, t));
			SetPosition(Vector2.Lerp(startPos, Vector2.zero, t));
			SetScale(Mathf.Lerp(startScale, fullViewScale, t));

			remainTime -= Time.deltaTime;
			yield return null;
		}

		OnDisappear();
	}

	void SetAlpha(float a)
	{
		Color c = this.background.color;
		c.a = a;
		this.background.color = c;
	}

	void SetPosition(Vector2 pos)
	{
		view.transform.localPosition = new Vector3(pos.x, pos.y, view.transform.localPosition.z);
	}

	void SetScale(float scale)
	{
		view.SetScale(scale);
	}

	public void OnTap()
	{
		Close();
	}
}

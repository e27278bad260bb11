/*
 * Field parade avatar that sends facing changes, animation requests and taps to a
 * ParadeAvatarAnimationControl. Setup must supply that control before Initialize runs. Initialize
 * starts the animations, stores the tap collider, adds a talk controller chosen by model type on
 * the home scene, and creates a hidden attention icon. The last request is kept so that the NGUI
 * copy of the avatar can mirror it. An optional coroutine switches between idle variations for as
 * long as the request stays Idle.
 */
using ZaldeTia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParadeAvatarControl : FieldAvatarBase
{
	[ReadOnly]
	[SerializeField]
	protected ParadeAvatarAnimationControl animControl;
	protected AnimationRequest animRequest;
	protected ParadeNobleTalkController talkController;
	protected Collider2D tapCollider;
	protected GameObject attentionIcon;

	public AnimationRequest AnimationRequest {
		get { return this.animRequest; }
	}
	/// <summary>
	/// OnTap calls this with the home flag and this avatar. While it is unset, taps do nothing.
	/// </summary>
	public Action<bool, ParadeAvatarControl> extraTapTrigger;

	private Coroutine idleChangeCoroutine;

	public void Setup(ParadeAvatarAnimationControl animControl, SpriteRenderer[] bgSprites)
	{
		this.animControl = animControl;
		this.bgSprites.AddRange(bgSprites);
	}

	public override void Initialize(AvatarModel model)
	{
		base.Initialize(model);
		this.animControl.Initialize();
		this.tapCollider = GetComponent<Collider2D>();
		// Outside the home scene talkController stays null, and the talk methods check for that.
		if (SceneContext.IsHome) {
			GenerateTalkController();
		}
		GenerateAttentionIcon();
	}

	private void GenerateTalkController()
	{
		// The model must be a DummyAvatarModel; otherwise the cast gives null and reading its type
		// fails.
		var dummyModel = this.ModelData as DummyAvatarModel;
		var type = dummyModel.type;
		if (type == DummyType.Knight) {
			talkController = gameObject.AddComponent<ParadeKnightTalkController>();
		}
		else if (IsNobleType(type)) {
			talkController = gameObject.AddComponent<ParadeNobleTalkController>();
		}
		// Model types other than the knight and the noble list get no talk controller.
		if (talkController != null) {
			talkController.Initialize(this);
		}
	}

	private void GenerateAttentionIcon()
	{
		var prefab = SharedPrefab.Find("AttentionIcon");
		attentionIcon = prefab.InstantiateTo(this.transform);
		// Places the icon 120 local units above the avatar's origin at three-quarter scale. It
		// stays hidden until ActivateAttention.
		attentionIcon.transform.localPosition = new Vector3(0, 120);
		attentionIcon.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		attentionIcon.SetActive(false);
	}

	private bool IsNobleType(DummyType type)
	{
		return type == DummyType.Minister
			|| type == DummyType.Princess
			|| type == DummyType.Prince
			|| type == DummyType.Prince2
			|| type == DummyType.Queen
			|| type == DummyType.King;
	}

	public void ActivateTalk()
	{
		if (talkController != null) {
			this.talkController.Activate();
		}
	}

	public void DeactivateTalk()
	{
		if (talkController != null) {
			this.talkController.Deactivate();
		}
	}

	public void ActivateAttention()
	{
		attentionIcon.SetActive(true);
	}

	public void DeactivateAttention()
	{
		attentionIcon.SetActive(false);
	}

	public override void OnTap(bool isHome)
	{
		if (extraTapTrigger != null) {
			extraTapTrigger(isHome, this);
		}
	}

	protected override void ChangeOfUpDown(bool force)
	{
		base.ChangeOfUpDown(force);
		// Keeps the visible animation set matched to the facing that the base call just worked
		// out.
		this.animControl.IsFront = this.IsFront;
	}

	public void ChangeAnimation(AnimationRequest request, float speed = 1f)
	{
		// Any request other than Idle stops the idle coroutine. Idle requests, including the ones
		// the coroutine makes itself, leave it running.
		if (request.name != "Idle") {
			StopIdleChangeCoroutine();
		}
		this.animRequest = request;
		this.animControl.Play(request.name, request.variationIndex, request.startNormalizedTime, speed);
	}

	public void ValidateTap()
	{
		if (this.tapCollider != null) {
			this.tapCollider.SetEnabled(true);
		}
	}

	public void InvalidateTap()
	{
		if (this.tapCollider != null) {
			this.tapCollider.SetEnabled(false);
		}
	}

	public void AttachRandomIdleChange()
	{
		StopIdleChangeCoroutine();
		idleChangeCoroutine = StartCoroutine(RandomIdleChange());
	}

	private IEnumerator RandomIdleChange()
	{
		var idle0 = AnimationRequest.Parade.Idle(0);
		var idle1 = AnimationRequest.Parade.Idle(1);

		// Runs until some other request replaces the Idle name. Each pass waits a random 2 to 16
		// seconds, plays idle 1 until one loop is done, then goes back to idle 0.
		while (animRequest.name == "Idle") {
			float waitSeconds = UnityEngine.Random.Range(2f, 16f);
			yield return new WaitForSeconds(waitSeconds);

			this.ChangeAnimation(idle1);
			// Skipping one frame lets IsPlayOneLoop read the new clip's state instead of the time
			// left over from the previous clip.
			yield return null;
			while (!this.animControl.IsPlayOneLoop) {
				yield return null;
			}
			this.ChangeAnimation(idle0);
		}
	}

	private void StopIdleChangeCoroutine()
	{
		if (idleChangeCoroutine == null) {
			return;
		}
		StopCoroutine(idleChangeCoroutine);
		idleChangeCoroutine = null;
	}

	/// <summary>
	/// Talk is deactivated before the base teardown runs.
	/// </summary>
	protected override void OnDestroy()
	{
		this.DeactivateTalk();
		base.OnDestroy();
	}
}

/*
 * Slides the active children of this object out into a grid and back to its local origin, as a
 * pull-out menu. OpenMenu and CloseMenu switch off smooth motion for this call when an immediate
 * change is asked for, then call Appear or Disappear. Those lock the UI through UIManager (in play
 * mode only), place the children via ApplyPositions and unlock in its completion callback. Smooth
 * motion starts one coroutine per moving child and calls back when the collected promises are all
 * done; otherwise positions are set at once and the callback runs before ApplyPositions returns.
 */
using System.Collections;
using System.Collections.Generic;
using UniPromise;
using UnityEngine;
using UniRx;

/// <summary>
/// 右側メニューバーを引き出すギミック
/// </summary>
public class IngameMenuGrid : MonoBehaviour
{
	/// <summary>
	/// Set as soon as OpenMenu or CloseMenu is called, before any smooth animation has finished.
	/// </summary>
	public  bool IsOpened               { get; private set; }

	[SerializeField] private float cellWidth     = 200f;
	[SerializeField] private float cellHeight    = 200f;
	[SerializeField] private Arrangement arrangement;
	/// <summary>
	/// Items per row (Horizontal) or per column (Vertical); zero or less puts every item on one
	/// line.
	/// </summary>
	[SerializeField] private int maxPerLine;
	[SerializeField] private bool animateSmoothly;

	public void OpenMenu(bool immediate = false)
	{
		var animate = animateSmoothly;
		// The flag is read synchronously inside ApplyPositions, so forcing it off and restoring it
		// right after affects only this open; coroutines already started have captured their
		// targets.
		if (immediate) animateSmoothly = !immediate;
		Appear();
		animateSmoothly = animate;
		IsOpened = true;
	}

	public void CloseMenu(bool immediate = false)
	{
		var animate = animateSmoothly;
		// Same temporary override as OpenMenu, applied to closing.
		if (immediate) animateSmoothly = !immediate;
		Disappear();
		animateSmoothly = animate;
		IsOpened = false;
	}

	private void Appear()
	{
		gameObject.SetActive(true);
		UILock();
		// The UI stays locked until the children reach their open positions, and the lock is
		// released in the completion callback.
		ApplyPositions(true, () => {
			UIUnlock();
		});
	}

	private void Disappear()
	{
		UILock();
		ApplyPositions(false, () => {
			// Deactivation waits for the closing motion, so the children stay visible while they
			// slide back to the origin.
			gameObject.SetActive(false);
			UIUnlock();
		});
	}

	private void UILock()
	{
		// Outside play mode no UIManager lock is taken, and UIUnlock mirrors this, so lock and
		// unlock stay paired.
		if (!Application.isPlaying) return;
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
	}

	private void UIUnlock()
	{
		if (!Application.isPlaying) return;
		SingletonBehaviour<UIManager>.Instance.Unlock();
	}

	private void ApplyPositions(bool open, System.Action onFinished)
	{
		var list = GetChildList();
		// Coroutine animation is used only in play mode with animateSmoothly set; otherwise
		// children snap to their targets.
		if (Application.isPlaying && animateSmoothly) {
			PlayAnimations(list, open, onFinished);
		} else {
			for (int i = 0, c = list.Count; i < c; ++i) {
				Transform t = list[i];
				t.localPosition = GetTargetPosition(t, i, open);
			}
			onFinished?.Invoke();
		}
	}

	private List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform myTrans = transform;

		for (int i = 0; i < myTrans.childCount; ++i) {
			Transform t = myTrans.GetChild(i);
			// Only children that NGUITools reports as active are laid out; inactive ones keep
			// their position and take no grid slot.
			if (t && NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		// Order comes from names, not sibling index; string.Compare is not numeric, so a child
		// named "10" sorts before "2".
		list.Sort((Transform a, Transform b) => string.Compare(a.name, b.name));
		return list;
	}

	private Vector3 GetTargetPosition(Transform t, int index, bool open)
	{
		// When closed, every child goes to the local origin; the current z is kept in both cases.
		Vector2 pos = open ? GetGridPosition(index) : Vector2.zero;
		return new Vector3(pos.x, pos.y, t.localPosition.z);
	}

	private Vector2 GetGridPosition(int index)
	{
		int col = maxPerLine <= 0 ? index : index % maxPerLine;
		int row = maxPerLine <= 0 ? 0 : index / maxPerLine;
		// Column and row are offset by one along the line direction, so no item sits on the
		// origin; x grows to the left and y upward. Example: maxPerLine 3, Horizontal, index 4
		// gives col 1, row 1, pos (2,1), which with 200-unit cells is (-400, 200); Vertical gives
		// (-200, 400).
		Vector2 pos = arrangement == Arrangement.Horizontal
			? new Vector2(col + 1, row)
			: new Vector2(row, col + 1);
		return new Vector2(-cellWidth * pos.x, cellHeight * pos.y);
	}

	bool IsNear(Vector3 a, Vector3 b)
	{
		// True when the squared distance is under 0.0001, i.e. closer than 0.01 units.
		return Vector3.SqrMagnitude(a - b) < 0.0001f;
	}

	private void PlayAnimations(List<Transform> list, bool open, System.Action onFinished)
	{
		AnimeLineMove(list, open, onFinished);
	}

	// 一直線で滑らぎ移動
	private void AnimeLineMove(List<Transform> list, bool open, System.Action onFinished)
	{
		// Opening grows items from 0.8 to full scale; closing shrinks them from full scale to 0.8.
		float startScale			= open ? 0.8f : 1.0f;
		float targetScale			= open ? 1.0f : 0.8f;
		var promises				= new List<Promise<UniRx.Unit>>();

		for (int i = 0, c = list.Count; i < c; ++i) {
			Transform t				= list[i];
			// Each child is first snapped to the opposite end, so the motion starts from the
			// origin or its grid slot regardless of where it was left.
			t.localPosition			= GetTargetPosition(t, i, !open);
			Vector3 target			= GetTargetPosition(t, i, open);

			t.localScale			= new Vector3(startScale, startScale, 1.0f);

			// Children whose two ends coincide are set directly and get no Deferred, which also
			// keeps LineMove from dividing by a zero distance.
			if (IsNear(t.localPosition, target)) {
				t.localPosition		= target;
				t.localScale		= new Vector3(targetScale, targetScale, 1.0f);
			}
			else {
				var deferred		= new Deferred<UniRx.Unit>();
				promises.Add(deferred);
				StartCoroutine(LineMove(t, target, targetScale, deferred));
			}
		}

		// This completion is where Appear and Disappear release the UI lock.
		Promises.AllDone(promises).Done(_ => {
			onFinished.Invoke();
		});
	}

	private IEnumerator LineMove(Transform t, Vector3 target, float targetScale, Deferred<UniRx.Unit> deferred)
	{
		// Animators under the item are switched off for the move and switched back on after it
		// lands.
		var animators			= t.gameObject.GetComponentsInChildren<Animator>();
		foreach (var anim in animators) {
			anim.enabled		= false;
		}

		Vector3 start			= t.localPosition;
		float distance			= Vector3.Distance(start, target);
		float startScale		= t.localScale.x;
		// The loop ends when the remaining squared distance drops below 1e-5 of the initial one,
		// about 0.32% of the distance. Example: a 200-unit move gives threshold 0.4, so it stops
		// once under about 0.63 units away.
		float threshold			= (target - start).sqrMagnitude * 0.00001f;
		// The frame delta is read once, before the loop, and reused for every spring step.
		var delta				= RealTime.deltaTime;

		while (threshold < (target - t.localPosition).sqrMagnitude) {
			t.localPosition     = NGUIMath.SpringLerp(t.localPosition, target, 15f, delta);
			// Scale follows the fraction of distance covered, so halfway from 0.8 to 1.0 gives
			// 0.9.
			float scale			= Mathf.Lerp(startScale, targetScale, Vector3.Distance(start, t.localPosition) / distance);
			t.localScale		= new Vector3(scale, scale, 1f);
			yield return null;
		}

		// The final snap removes the gap left by the threshold.
		t.localPosition			= target;
		t.localScale			= new Vector3(targetScale, targetScale, 1.0f);

		foreach (var anim in animators) {
			anim.enabled		= true;
		}
		deferred.Resolve(Unit.Default);
	}

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}
}

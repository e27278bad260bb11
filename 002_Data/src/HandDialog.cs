/*
 * Praise tool dialog attached to a nursery child. It places a remaining-time panel under itself,
 * and each drag entry into a child praises that child and records it. Close sends all recorded
 * praise results in one request and closes once it is done, then clears the children's results.
 * GetBounds covers both the dialog and the timer panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Model;
using UniRx;
using UniLinq;
using UniPromise;

public class HandDialog : CollectDialogBase {
	private RemainingTime remainingTime;
	/// <summary>
	/// True while the drag is outside any child. Entering a child sets it false, so Praise runs
	/// once per entry instead of on every update.
	/// </summary>
	private bool isTargetOut = true;
	private Bounds allBounds;
	private bool isSentResult;
	private List<NurseryChild> selectedChildren = new List<NurseryChild>();

	public void Initialize(NurseryChild child, Vector3 handUIOffset, Vector3 remainingUIOffset
	                      , Action<int, Action<int, Vector3>> onDiamondUsed) {
		Initialize(child.transform, handUIOffset);

		remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
		Util.Reparent(gameObject, remainingTime.gameObject);
		remainingTime.transform.localPosition = remainingUIOffset;
		remainingTime.Initialize(child.Counter);
		remainingTime.OnCrystalUsed = onDiamondUsed;
		// The timer panel is only shown in the home scene.
		remainingTime.gameObject.SetActive(SceneContext.IsHome);

		var panel = remainingTime.MainPanel;
		Bounds panelBounds;
		//親からのローカル座標に変換
		if (panel != null && panel.gameObject.GetComponent<Collider>() != null) {
			// The panel box is built in this dialog's local space: panel position plus collider
			// centre, sized by the collider. Without a collider, a unit box at the origin is used.
			var collider = (BoxCollider)panel.gameObject.GetComponent<Collider>();
			var panelOffset = transform.InverseTransformPoint(panel.transform.position);
			panelBounds = new Bounds(panelOffset + collider.center, collider.size);
		}
		else {
			panelBounds = new Bounds(Vector3.zero, Vector3.one);
		}

		var rawBounds = base.GetBounds();
		allBounds = new Bounds(rawBounds.center, rawBounds.size);
		// Grows the box to hold both. For example, -1..1 and a panel at 2..3 give -1..3 on that
		// axis.
		allBounds.Encapsulate(panelBounds);
	}

	public override bool OnSelect(GameObject surface) {
		if (remainingTime != null && remainingTime.MainPanel.gameObject.activeSelf) {
			remainingTime.MainPanel.gameObject.SetActive(false);
		}

		base.OnSelect(surface);
		var child = surface.GetComponent<NurseryChild>();

		//子供が選択されている場合
		if (child != null) {
			if (isTargetOut) {
				isTargetOut = false;
				child.Praise();
				if (!selectedChildren.Contains(child)) selectedChildren.Add(child);
			}
		} else {
			isTargetOut = true;
		}

		// Always true, so touching anything never closes this dialog through OnRelease.
		return true;
	}


	public override void OnUnSelect() {
		isTargetOut = true;
	}

	protected override void OnSelectedCamera() {
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Fixed, true);
	}

	public override void Close(bool animation) {
		// 削除済みの子供の参照解除
		selectedChildren.RemoveAll(i => i == null);

		var userId = IngameController.Instance.User.Id;
		// This is a lazy query, evaluated again at Count and at ToArray.
		var results = selectedChildren.Select(c => c.Model.praiseResult).Where(p => p != null);

		// Closing steps shared by both paths; clearing isSentResult lets a later Close send again.
		Action func = () => {
			if (remainingTime != null) {
				remainingTime.Close();
			}
			base.Close(animation);

			isSentResult = false;
		};

		// ほめてない場合API送信しない
		if (results.Count() <= 0) {
			func();
			return;
		}
		
		//連打防止
		if (isSentResult) return;
		isSentResult = true;

		
		// The Done callbacks run in order: the dialog closes first, then each selected child's
		// praise result is reset.
		NurseryFacilityStudentModel
			.SendPraiseResults(userId, results.ToArray())
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => func())
			//API送信後選択キャラクターのデータをクリア
			.Done(_ => selectedChildren.ForEach(c => c.Model.ResetPraiseResult()))
			.AddTo(this);
	}

	public override Bounds GetBounds() {
		return allBounds;
	}
}

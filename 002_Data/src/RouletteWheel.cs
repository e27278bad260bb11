/*
 * Spins a wheel of prize areas and lands on a chosen one. Initialize gives each area a prize,
 * sorted by wheelIndex, and an angle range. StartPlay rotates the wheel at constant speed until
 * Stop sets a result. The same coroutine then slows down to a random angle inside that area and
 * passes its prize to the stop callback. A sound plays about once per turn while looping and at
 * percent-progress steps while stopping.
 */
using Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RouletteWheel : MonoBehaviour {

	[SerializeField]
	private string rotationSE = "se_common_scroll";

	[SerializeField]
	List<PrizeIndexArea> areas;
	[SerializeField]
	RouletteWheelOptions normalRoulette;
	[SerializeField]
	RouletteWheelOptions multipleRoulette;

	const float toleranceAngle = 1f;		//回転停止の誤差
	const float toleranceAreaAngle = 6f;	//区切りライン判定の誤差値

	const int MaxRot = 360;

	int distancePercent;
	bool isSePlay;
	float moveRotationZ;
	Result result;

	public void Initialize(OprRoulettePrize[] prizes) {
		List<OprRoulettePrize> list = new List<OprRoulettePrize>(prizes);
		list.Sort((OprRoulettePrize a, OprRoulettePrize b) => a.wheelIndex - b.wheelIndex);

		// Each area gets an integer width. With 6 areas that is 60°: area 0 spans 330–30
		// (wrapping), area 1 spans 30–90 and area 2 spans 90–150. Needs at least as many prizes as
		// areas.
		int rotationZRange = MaxRot / areas.Count;
		for (int i = 0; i < areas.Count; i++) {
			var height = areas[i];
			var prize = list[i];

			height.prize = prize;
			SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(prize.ImagePath, (sprite) => height.sprite.sprite2D = sprite);
			height.minAngle = rotationZRange * i - rotationZRange / 2; //-30だったり
			if (height.minAngle < 0) {
				height.minAngle = MaxRot + height.minAngle;
			}
			height.maxAngle = rotationZRange * (i + 1) - rotationZRange / 2;
		}
	}

	/// <summary>
	/// スタートボタン押下後に呼ばれルーレットを動かす。
	/// Stopまでループし続ける。
	/// </summary>
	public void StartPlay(bool isMultiple = false) {
		result = null;
		StartCoroutine(RoulettePlay(isMultiple));
	}

	public void Stop(int wheelIndex, Action<OprRoulettePrize> onStopped = null) {
		if (wheelIndex < 0) {
			// A negative index picks a random area.
			wheelIndex = UnityEngine.Random.Range(0, areas.Count);
		}
		PrizeIndexArea area = areas.Find(a => a.prize.wheelIndex == wheelIndex);
		result = new Result(area, onStopped);
	}

	IEnumerator RoulettePlay(bool isMultiple) {

		var option = isMultiple ? multipleRoulette : normalRoulette;

		// Advances 360/loopSpeed degrees per second, one full turn per loopSpeed seconds; the
		// wheel's z is set to minus the running total.
		while (result == null) {
			float endlessLoopZ = (float)(MaxRot) / option.loopSpeed * Time.deltaTime;
			//ルーレットが動いて
			transform.eulerAngles = new Vector3(0, 0, -moveRotationZ);
			moveRotationZ = moveRotationZ + endlessLoopZ;

			SEPlay();

			yield return null;
		}

		float minAngle = result.area.minAngle;
		float maxAngle = result.area.maxAngle;
		//ゼロのときは
		if (minAngle > maxAngle) {
			if (UnityEngine.Random.Range(0, 100) < 50) {
				minAngle += toleranceAreaAngle;
				maxAngle = MaxRot - toleranceAreaAngle;
			} else {
				minAngle = 0;
				maxAngle -= toleranceAreaAngle;
			}
		} else {
			minAngle += toleranceAreaAngle;
			maxAngle -= toleranceAreaAngle;
		}

		// The landing angle comes after loopFinishNum full turns, for example 10 × 360 + 45 =
		// 3645, and the stop loop counts on from the wheel's current euler z.
		float amplitude = UnityEngine.Random.Range(minAngle, maxAngle);

		//角度をもとめる
		float targetZ = option.loopFinishNum * MaxRot + amplitude;
		//止める基準となる角度を統一する
		moveRotationZ = transform.eulerAngles.z;
		//RotationZの値をもとめる
		while (!RotationPointCheck(targetZ)) {
			// The step shrinks with the remaining distance to ease out and never drops below
			// minimumSpeed; the loop ends within toleranceAngle (1°) of the target.
			float endlessLoopZ = (targetZ - moveRotationZ) / option.loopSpeed * Time.deltaTime;
			if (endlessLoopZ < option.minimumSpeed) {
				//仮にここで動かなくなるなら
				endlessLoopZ = option.minimumSpeed;
			}
			//ルーレットが動いて
			transform.eulerAngles = new Vector3(0, 0, -moveRotationZ);
			moveRotationZ = moveRotationZ + endlessLoopZ;

			SEPlay(targetZ, isMultiple);

			yield return null;
		}

		// Called only after the wheel has settled.
		if (result.onStopped != null) result.onStopped(result.area.prize);
	}

	/// <summary>
	/// Inspector-set visuals for one wheel slice; prize and angle bounds are filled in by
	/// Initialize.
	/// </summary>
	[Serializable]
	class PrizeIndexArea {
		public UI2DSprite sprite;
		public RoulettePrizeSpriteSwitcher spriteSwitcher;

		[NonSerialized]public OprRoulettePrize prize;
		[NonSerialized]public float minAngle;
		[NonSerialized]public float maxAngle;
	}

	/// <summary>
	/// A non-null instance ends the constant-speed loop in RoulettePlay.
	/// </summary>
	class Result {
		public PrizeIndexArea area;
		public Action<OprRoulettePrize> onStopped;
		public Result(PrizeIndexArea area, Action<OprRoulettePrize> onStopped) {
			this.area = area;
			this.onStopped = onStopped;
		}
	}

	/// <summary>
	/// Tuning for one spin mode; isMultiple chooses between normalRoulette and multipleRoulette.
	/// </summary>
	[Serializable]
	class RouletteWheelOptions {
		public int loopFinishNum = 10;		// 回転数
		public float loopSpeed = 1f;		// 回転の初速
		public float minimumSpeed;			// 回転の最低速
		public int sePlayPercent = 2;		// SEを鳴らす回転率（何％ずつ鳴らすか）
	}

	#region 座標取得処理

	/// <summary>
	///　目標Zの値にルーレットが止まるかの判定処理
	/// </summary>
	/// <returns></returns>
	bool RotationPointCheck(float targetZ) {
		// The two vectors differ only in z, so this equals |targetZ − moveRotationZ| and is never
		// negative.
		float distance = Vector3.Distance(new Vector3(0, 0, targetZ), new Vector3(0, 0, moveRotationZ));
		if (-toleranceAngle < distance && distance < toleranceAngle) {
			return true;
		}
		return false;
	}

	#endregion

	/// <summary>
	/// 回転率によって効果音を鳴らす処理（targetは目標Z軸の値を取る）
	/// </summary>
	/// <param name="targetZ">Target z.</param>
	void SEPlay(float targetZ, bool isMultiple) {
		//回転率を算出
		var option = isMultiple ? multipleRoulette : normalRoulette;
		// Progress as an integer percent of targetZ. The sound plays on reaching a new multiple of
		// sePlayPercent (2, 4, 6 with the default of 2), and distancePercent stops it repeating at
		// the same value.
		var Percent = (int)(moveRotationZ / targetZ * 100);
		if (distancePercent != Percent) {
			//Percentが指定の値で割り切れるとき
			if (Percent % option.sePlayPercent == 0) {
				SingletonBehaviour<SoundManager>.Instance.PlaySound(rotationSE);
				distancePercent = Percent;
			}
		}
	}

	/// <summary>
	/// 回転角によって効果音を鳴らす処理（0°から90°の範囲に入った瞬間にＳＥを鳴らす）
	/// </summary>
	void SEPlay() {
		// Plays once on entering 0–90° and is re-armed after passing 90°, so it sounds about once
		// per turn.
		if (transform.eulerAngles.z >= 0 && transform.eulerAngles.z <= MaxRot/4 && !isSePlay) {
			SingletonBehaviour<SoundManager>.Instance.PlaySound(rotationSE);
			isSePlay = true;
		} else if (transform.eulerAngles.z > MaxRot/4) {
			if (transform.eulerAngles.z < MaxRot) {
				isSePlay = false;
			}
		}
	}
}

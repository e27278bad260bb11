/*
 * Counts down dellTime seconds from Start and destroys its GameObject once the remaining time
 * drops below zero, and can fire a registered callback once, when the remaining fraction of the
 * time first falls below beforeRate.
 */
using UnityEngine;

public class EffectTimeDestroy : MonoBehaviour
{
	[SerializeField] private float dellTime = 1f;

	private float time;
	private float beforeRate;
	private System.Action onBeforeDestroy;

	private void Start()
	{
		time = this.dellTime;
	}

	private void Update()
	{
		time -= Time.deltaTime;

		// The fraction is only taken when dellTime is above 0.001; with dellTime 2 and beforeRate
		// 0.25, the callback fires once time drops under 0.5 seconds.
		if (dellTime > 0.001f && onBeforeDestroy != null) {
			float rate = time / dellTime;
			if(rate < this.beforeRate)
			{
				this.onBeforeDestroy();
				// Cleared so the callback runs only once.
				this.onBeforeDestroy = null;
			}
		}

		if (time < 0) {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// 消えるタイミングで発火するコールバックの登録
	/// </summary>
	/// <param name="beforeRate">この時間に引っかかったら、コールバックが発動する</param>
	/// <param name="action">コールバック</param>
	public void SetBeforeDestroy(float beforeRate, System.Action action)
	{
		this.beforeRate = beforeRate;
		this.onBeforeDestroy = action;
	}

	/// <summary>
	/// go にTimeDestroyを追加する
	/// </summary>
	/// <param name="dt">削除までの時間</param>
	public static void AddTo(GameObject go, float dt)
	{
		EffectTimeDestroy etd = go.GetComponent<EffectTimeDestroy>();
		if (etd == null) {
			etd = go.AddComponent<EffectTimeDestroy>();
		}
		// Start copies dellTime into the countdown, so a value set after Start has run does not
		// change the remaining time.
		etd.dellTime = dt;
	}
}

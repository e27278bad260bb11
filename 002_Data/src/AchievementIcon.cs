/*
 * Shows one achievement grade mark in one of three states by toggling the nonattainment and
 * achieved objects and the achievable tween sprite. The animator stays disabled from Start until
 * PlayAchieveEffect enables it.
 */
using UnityEngine;

/// <summary>
/// Achievement アイコンのクラス
/// </summary>
public class AchievementIcon : MonoBehaviour
{
	/// <summary>
	/// Achievement アイコンの状態
	/// </summary>
	public enum State
	{
		/// 未達成
		Nonattainment = 0,
		/// 達成だけどまだもらってない
		Achievable = 1,
		/// 達成してかつもらう
		Achieved = 2,
	}

	[SerializeField]
	GameObject nonattainment;

	[SerializeField]
	GameObject achieved;

	[SerializeField]
	TweenColor achievableTween;

	[SerializeField]
	Animator animator;

	UISprite tweenSprite;

	private void Awake()
	{
		tweenSprite = achievableTween.GetComponent<UISprite>();
	}

	void Start()
	{
		animator.enabled = false;
	}

	/// <summary>
	/// Achievable keeps the nonattainment object and adds the tween sprite. An undefined state
	/// value changes nothing.
	/// </summary>
	public void UpdateView(State achieveState)
	{
		switch (achieveState) {
			case State.Nonattainment:
				achieved.SetActive(false);
				nonattainment.SetActive(true);
				tweenSprite.enabled = false;
				break;
			case State.Achievable:
				achieved.SetActive(false);
				nonattainment.SetActive(true);
				tweenSprite.enabled = true;
				break;
			case State.Achieved:
				achieved.SetActive(true);
				nonattainment.SetActive(false);
				tweenSprite.enabled = false;
				break;
		}
	}

	public void PlayAchieveEffect()
	{
		animator.enabled = true;
	}
}

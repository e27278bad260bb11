/*
 * A short-lived object that locks UI input, loads login bonus data, opens a LoginBonusWindow in
 * the right mode and destroys itself. Initialize takes the models from the caller and claims
 * today's reward through Receive. InitializeHistory fetches both bonus kinds from the API and
 * reopens the calendar in history mode. Both coroutines poll a loading flag once per frame before
 * touching the UI. Missing models are replaced by day-0 defaults.
 */
using UnityEngine;
using System.Collections;

public class LoginBonusLoadingObject : MonoBehaviour 
{
	private LoginBonusModel normal;
	private LoginBonusModel special;

	public System.Action onWindowClose;

    public void Initialize(LoginBonusModel normalModel, LoginBonusModel specialModel)
    {
		// Models are set before the coroutine starts, because the routine reads special.IsNew.
		SetOrCreateModel(normalModel, specialModel);

		// The Normal lock blocks input during the request; the routine releases it once loading
		// ends.
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
		StartCoroutine(ShowLoginBonusRoutine());
    }

	public void InitializeHistory()
	{
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
		StartCoroutine(ShowHistoryRoutine());
	}

	private IEnumerator ShowLoginBonusRoutine()
	{
		bool loading = true;
		var reward = new LoginBonusModel.Reward();

		// Two Done callbacks: the first stores the reward, the second clears the flag so the wait
		// loop below continues on the next frame.
		LoginBonusModel.Receive().Done(r =>
		{
			reward = r;
		})
			.Done(_ => 
		{
			loading = false;
		})
			.AddTo(this);

		// loading中は待機。
		while (loading)
			yield return null;


		// The Normal lock is swapped for a Transparent one before the window is presented.
		SingletonBehaviour<UIManager>.Instance.Unlock();
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

		// A special reward on a newly created special model gets the first-time flow with the
		// normal model; otherwise the special view opens directly.
		if (reward.IsSpecial)
		{
			// Modelが新規登録直後のものならinit関数
			if (special.IsNew)
			{
				var window = OpenLoginBonusWindow();
				window.InitializeFirstSpecial(reward, normal);
				window.OnDisappeared = onWindowClose;
			}

			// 特別ログイン演出(外部からイベント見た時にこれを実行する)
			else
			{
				var window = OpenLoginBonusWindow();
				window.OpenSpecialBonusView(reward, false);
				window.OnDisappeared = onWindowClose;
			}
		}
		else
		{
			// 通常ログイン演出
			var window = OpenLoginBonusWindow();
			window.OpenLoginBonusView(reward, false);
			window.OnDisappeared = onWindowClose;
		}

		// The window lives on its own, so this helper removes itself once the window is open.
		Destroy(gameObject);
	}

	private IEnumerator ShowHistoryRoutine()
	{
		bool loading = true;

		// Modelに値をセットする
		Api.LoginBonusApi.Index().Done(bonuses => 
			{
				loading = false;

		                // A kind missing from the reply stays null here, and SetOrCreateModel
		                // replaces it with a day-0 model.
		                var normalModel = bonuses.Find(b => !b.IsSpecial);
				var specialModel = bonuses.Find(b => b.IsSpecial);
				
				SetOrCreateModel(normalModel, specialModel);
			});

		// 同期処理
		while (loading)
            yield return null;

        // ブロック解除
        SingletonBehaviour<UIManager>.Instance.Unlock();

		// Chooses between the normal calendar and the special event calendar.
		bool isNormal;

		// イベントが存在しない    OR イベントが終わっている -> 普通
		if (!EvtLoginBonus.Exist || !EvtLoginBonus.Current.IsActive)
		{
			isNormal = true;
		}
		// イベントが開催中 AND イベントのデータはすでに存在している
		else
		{
			// 今日が最終日以降 AND 今日受け取っていない
			bool isAllReceived = !special.IsNew && !(special.currentDay < EvtLoginBonus.Current.MaxDay);
			isNormal = isAllReceived && special.IsUnreceivedToday;
		}

		if (isNormal)
		{
			var window = OpenLoginBonusWindow();
			// History mode passes true for the second argument, where the claim path passes false.
			window.OpenLoginBonusView(normal.ConvartModelToLoginBonusReward(), true);
		}
		else
		{
			var window = OpenLoginBonusWindow();
			window.OpenSpecialBonusView(special.ConvartModelToLoginBonusReward(), true);
		}

        Destroy(gameObject);
	}

	private LoginBonusWindow OpenLoginBonusWindow()
	{
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LoginBonusWindow>();
		return window;
	}

	/// <summary>
	/// Either model may be null; a replacement starts at currentDay 0 with the matching bonus type.
	/// </summary>
	private void SetOrCreateModel(LoginBonusModel normalModel, LoginBonusModel specialModel)
	{
		normal = normalModel;
		special = specialModel;

		if (normal == null)
		{
			normal = new LoginBonusModel { currentDay = 0, loginBonusType = LoginBonusType.NormalLoginBonus };
		}

		if (special == null)
		{
			special = new LoginBonusModel { currentDay = 0, loginBonusType = LoginBonusType.SpecialLoginBonus };
		}
	}
}

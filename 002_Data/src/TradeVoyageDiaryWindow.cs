/*
 * Shows voyage diary entries one page at a time, newest first. Initialize shows a loading icon and
 * fetches the diaries; OnCompletedIndex then builds the page list with CreateStagingDiaries. That
 * method inserts smooth entries for uneventful stretches, numbers the days, and reverses the list
 * so index 0 is the latest. Next builds a fresh root view, while Prev goes back on localNavigation
 * to the view built earlier. After every move, the page buttons, the lost-container button and the
 * battle-log button are recomputed from the current entry.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;
using UniPromise;

public class TradeVoyageDiaryWindow : WindowUI
{
	/// <summary>
	/// 日記（航海結果）が空の時に表示
	/// </summary>
	[SerializeField]
	private UILabel emptyDiaryLabel;

	/// <summary>
	/// 次の日記を表示するボタン
	/// </summary>
	[SerializeField]
	private UIButton nextDiaryButton;

	/// <summary>
	/// 前の日記を表示するボタン
	/// </summary>
	[SerializeField]
	private UIButton prevDiaryButton;

	/// <summary>
	/// 損失したコンテナがある時押せます
	/// </summary>
	[SerializeField]
	private UIButton lostContainerConfirmButton;

	/// <summary>
	/// バトルログを確認できるボタン
	/// </summary>
	[SerializeField]
	private UIButton battleLogButton;


	[SerializeField]
	private GameObject loadingIconRoot;

	/// <summary>
	/// 表示中の Index
	/// </summary>
	private int currentDiaryIndex = 0;

	/// <summary>
	/// The setter clamps into 0..MaxDiariesCount; with 5 entries, setting 7 gives 4 and setting -1
	/// gives 0.
	/// </summary>
	private int CurrentDiaryIndex
	{
		get
		{
			return currentDiaryIndex;
		}
		set
		{
			currentDiaryIndex = value;
			currentDiaryIndex = Mathf.Clamp(currentDiaryIndex, 0, MaxDiariesCount);
		}
	}

	/// <summary>
	/// 表示中の日記
	/// </summary>
	private TradeDiaryStagingModel CurrentDiary
	{
		get
		{
			// Reads the list directly, so callers check that voyageDiaries has entries before
			// using it.
			return voyageDiaries[currentDiaryIndex];
		}
	}

	/// <summary>
	/// 航海イベント（ステージング日記モデル）
	/// </summary>
	private List<TradeDiaryStagingModel> voyageDiaries;

	private int MaxDiariesCount
	{
		get
		{
			// The last valid index, or 0 for an empty list so the clamp range stays valid.
			if(voyageDiaries.Count - 1 < 0) { return 0; }
			return voyageDiaries.Count - 1;
		}
	}

	public void Initialize(bool isEffect = false)
	{
		// The flag is stored now because the completion view that uses it is built only after the
		// fetch returns.
		this.isEffect = isEffect;

		// Both buttons stay disabled until the fetched diaries decide their state.
		lostContainerConfirmButton.isEnabled = false;
		battleLogButton.isEnabled = false;

		LoadingIcon.InstantiateTo(loadingIconRoot, isMini: false, type: LoadingIcon.Type.Default);

		// 日記イベントの受け取り
		TradeManager.VoyageController.ReceiveDiaries()
			.Done(diaries =>
				{
					Util.DeleteAllChildren(loadingIconRoot.transform);
					OnCompletedIndex(diaries);
				})
			.AddTo(this);
	}

	private void OnCompletedIndex(List<TradeShipVoyageDiaryModel> diaries)
	{
		voyageDiaries = CreateStagingDiaries(diaries);

		// 最新の日記を表示する
		CurrentDiaryIndex = 0;

		// With an empty list no view is generated; SetActiveDiaryButton then hides both buttons
		// because index 0 equals MaxDiariesCount 0.
		if (voyageDiaries.Count == 0)
		{
			emptyDiaryLabel.gameObject.SetActive(true);
		}
		else
		{
			emptyDiaryLabel.gameObject.SetActive(false);
			GenerateDiary();
		}

		SetActiveDiaryButton();
		SetActiveLostContainer();
		SetActiveBattleLog();
	}

	private bool isEffect; // 演出が必要か

	private void GenerateDiary()
	{
		if (CurrentDiary.isComplete)
		{
			// A completion entry gets its own view, which receives the effect flag and a handler
			// for the ability-up avatar list.
			var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageCompleteView>();
			view.Initialize(CurrentDiary.diary, isEffect);
			SetRootUI(view);

			view.onAbilityUpAvatarListButton = OnStatusUpAvatarListButton;
		}
		else
		{
			GenerateNormalDiaryView();
		}
	}

	/// <summary>
	/// 航海完了以外で使用する日記ビューを生成する
	/// </summary>
	private void GenerateNormalDiaryView()
	{
		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageDiaryView>();

		// TIPS にローカライズキーが変わった際は変更する
		string localizeKeyForMessage = "TradeShip.VoyageDiary";
		string counterMessage = string.Empty;
		string resultMessage = string.Empty;

		bool isEvent = false;
		AnimationRequest animationRequest = AnimationRequest.Idle();

		// カウンター部のメッセージ
		if (CurrentDiary.isAnyDates)
		{
			// A range such as days 3 to 5 uses the AnyDates key with both dates; a single day uses
			// the Day key.
			counterMessage = Localization.Format(localizeKeyForMessage + ".AnyDates", CurrentDiary.startDate, CurrentDiary.endDate);
		}
		else
		{
			counterMessage = Localization.Format(localizeKeyForMessage + ".Day", CurrentDiary.startDate);
		}

		if (CurrentDiary.isSmooth) // 特に何もなく航海が進んだ場合
		{
			// Smooth entries carry no diary, so their message comes from the voyage tips for the
			// entry's last day.
			resultMessage = TradeDecorator.DiaryTipsAtDay(Game.User.TradeShip.Voyage, CurrentDiary.endDate);

			view.Initialize(counterMessage, resultMessage, animationRequest);
		}
		else
		{
			resultMessage = TradeDecorator.GetResultTextForDiary(CurrentDiary.diary.VoyageEvent);
			// Normal and Complete events append the skill result, CutIn appends it only when the
			// negative choice was selected, and any other category keeps only the base result.
			switch (CurrentDiary.diary.VoyageEvent.category)
			{
				case VoyageEventCategory.Normal:
				case VoyageEventCategory.Complete:
					resultMessage += Environment.NewLine + TradeDecorator.GetVoyageSkillResultTextForDiary(CurrentDiary.diary.VoyageEvent);
					break;
				case VoyageEventCategory.CutIn:
					if (CurrentDiary.diary.VoyageEvent.IsNegativeSelected)
					{
						resultMessage += Environment.NewLine + TradeDecorator.GetVoyageSkillResultTextForDiary(CurrentDiary.diary.VoyageEvent);
					}
					break;
			}

			// 演出の分岐
			if (CurrentDiary.diary.VoyageEvent.IsSuccess)
			{
				animationRequest = AnimationRequest.Avatar.Happy();
			}
			else
			{
				animationRequest = AnimationRequest.Avatar.Tired();
			}

			isEvent = true;

			// TIPS ボタンも必要になる
			view.Initialize(counterMessage, resultMessage, isEvent, CurrentDiary.diary.VoyageEvent, animationRequest);
		}

		SetRootUI(view);
	}

	private void SetActiveDiaryButton()
	{
		nextDiaryButton.gameObject.SetActive(true);
		prevDiaryButton.gameObject.SetActive(true);

		// With a single entry both buttons end up hidden.
		if (CurrentDiaryIndex == MaxDiariesCount)
		{
			nextDiaryButton.gameObject.SetActive(false);
		}
		if (CurrentDiaryIndex == 0)
		{
			prevDiaryButton.gameObject.SetActive(false);
		}
	}


	private void SetActiveLostContainer()
	{
		// portを配置したなどの Complete が発生した時
		if (voyageDiaries.Count > 0 && CurrentDiary.isComplete)
		{
			var lostContainers = voyageDiaries
				.Where(d => d.diary != null)
					.SelectMany(d => d.diary.LostContainers)
				.ToList();

			var view = lostContainers.Count == 0 ? false : true;
			lostContainerConfirmButton.isEnabled = view;
			return;
		}

		if (voyageDiaries.Count == 0)
		{
			lostContainerConfirmButton.isEnabled = false;
			return;
		}

		// Smooth entries have no diary, so they are handled before LostContainers is read.
		if (CurrentDiary.isSmooth)
		{
			lostContainerConfirmButton.isEnabled = false;
			return;
		}

		if(CurrentDiary.diary.LostContainers.Count != 0)
		{
			lostContainerConfirmButton.isEnabled = true;
		}
		else
		{
			lostContainerConfirmButton.isEnabled = false;
		}
	}

	private void SetActiveBattleLog()
	{
		var isActive = false;

		// 日記がある場合
		if (voyageDiaries.Count > 0 && CurrentDiary.diary != null)
		{
			// Only battle diaries enable the battle log; smooth entries leave it disabled.
			isActive = CurrentDiary.diary.Category == VoyageDiaryCategory.Battle;
		}
		
		battleLogButton.isEnabled = isActive;
	}

	public void NextDiaryButton()
	{
		// Moving up the index goes to older entries because the list is newest first; each step
		// builds and stacks a new root view.
		CurrentDiaryIndex = CurrentDiaryIndex + 1;

		GenerateDiary();
		SetActiveDiaryButton();
		SetActiveLostContainer();
		SetActiveBattleLog();
	}

	public void PrevDiaryButton()
	{
		CurrentDiaryIndex = CurrentDiaryIndex - 1;

		// The previous page is not rebuilt: going back reveals the view that the earlier Next call
		// stacked.
		localNavigation.Back();

		SetActiveDiaryButton();
		SetActiveLostContainer();
		SetActiveBattleLog();
	}

	/// <summary>
	/// OK で画面を閉じるアラートを表示
	/// </summary>
	public void LostContainerConfirm()
	{
		List<TradeShipProductContainerModel> lostContainers;

		// Uses the same rule as SetActiveLostContainer: a completion page gathers every entry's
		// lost containers, any other page only its own.
		if (CurrentDiary.isComplete)
		{
			lostContainers = voyageDiaries
				.Where(d => d.diary != null)
					.SelectMany( d => d.diary.LostContainers)
						.Select(d => d.ConvertProductContainerModel)
							.ToList();
		}
		else
		{
			lostContainers = CurrentDiary.diary.LostContainers
				.Select(d => d.ConvertProductContainerModel)
					.ToList();
		}

		TradeProductContainerConfirmWindow.GenerateOK(Localization.Get("TradeShip.VoyageEvent.LostContainer"), lostContainers);
	}

	public void OnBattleLogButton()
	{
		var view = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeVoyageBattleHistoryWindow>();

		view.Initialize(CurrentDiary.diary.VoyageEvent);
	}


	public class TradeDiaryStagingModel
	{
		public int startDate;
		public int endDate;
		public bool isAnyDates;
		public bool isSmooth;
		public bool isComplete;
		public TradeShipVoyageDiaryModel diary;
	}
	
	private TradeDiaryStagingModel CreateStagingDiary(int startDate, int endDate, bool isAnyDates, bool isSmooth, bool isComplete, TradeShipVoyageDiaryModel diary)
	{
		var model = new TradeDiaryStagingModel();

		model.startDate = startDate;
		model.endDate = endDate;
		model.isAnyDates = isAnyDates;
		model.isSmooth = isSmooth;
		model.isComplete = isComplete;
		model.diary = diary;

		return model;
	}
	
	/// <summary>
	/// スムーズに航海が進んでいる箇所を教えてくれる日記モデルを補った日記モデルを生成する
	/// </summary>
	/// <param name="diaries"></param>
	/// <returns></returns>
	private List<TradeDiaryStagingModel> CreateStagingDiaries(List<TradeShipVoyageDiaryModel> diaries)
	{
		// Each VoyageEventIntervalMinute without events counts as one day; stagingCurrentDate
		// numbers the days from 1 in time order.
		var stagingModels = new List<TradeDiaryStagingModel>();

		// スムーズに航海が進む日数
		var smoothDate = Game.Mst.TradeSetting.VoyageEventIntervalMinute;

		// 確認日
		var stagingCurrentDate = 1;

		// 送られてくるデータは時間の逆順なので正順になるように並ぶ替える
		var ship = Game.User.TradeShip;
		// Reverse reorders the caller's list in place.
		diaries.Reverse();

		// 最初の日記か記録直近までの日数を調べる
		TimeSpan startedAtTheFirst;
		// The first gap runs from the voyage start to the first event. With no events it runs to
		// now while still sailing, or to the arrival once arrived.
		if (diaries.Count != 0)
		{
			startedAtTheFirst = diaries[0].VoyageEvent.StartAt - ship.Voyage.StartedAt;
		}
		else
		{
			if (ship.Voyage.ArrivalAt > GameTime.Now)
			{
				startedAtTheFirst = GameTime.Now - ship.Voyage.StartedAt;
			}
			else
			{
				startedAtTheFirst = ship.Voyage.ArrivalAt - ship.Voyage.StartedAt;
			}
		}

		// With a 60-minute interval, a 150-minute gap gives 2 smooth days (days 1 to 2, shown as a
		// range) and the next entry becomes day 3; a gap of exactly 60 adds nothing because the
		// test is strictly greater.
		var smoothTermFromSpecificDate = (float)startedAtTheFirst.TotalMinutes;

		// 経過はしている日記の有無で航海進行度を調べる
		if (smoothTermFromSpecificDate > smoothDate)
		{
			// 経過している日数
			var smoothDays = Mathf.FloorToInt(smoothTermFromSpecificDate / smoothDate);

			// 範囲かどうか調べる
			var isAnyDates = false;
			if (smoothDays > 1)
			{
				isAnyDates = true;
			}

			// エンティティを生成する
			stagingModels.Add(CreateStagingDiary(stagingCurrentDate, stagingCurrentDate + smoothDays - 1, isAnyDates, true, false, null));

			// 日記の間隔を狭めるためにインクリメント
			stagingCurrentDate = stagingCurrentDate + smoothDays;
		}

		// 日記の隙間計算
		for (var d_i = 0; d_i < diaries.Count; d_i++)
		{
			// 日記作成
			var eventModel = diaries[d_i];
			
			if (eventModel.VoyageEvent.IsComplete)
			{
				// The completion entry has day 0 and ends the loop, so diaries after it are not
				// staged.
				stagingModels.Add(CreateStagingDiary(0, 0, false, false, true ,eventModel));
				break;
			}

			//  グループイベントで、選択肢を選ばなかった場合はグループの数の日数になるようにインデックスを飛ばす
			if (eventModel.VoyageEvent.IsGroupEvent && !eventModel.VoyageEvent.IsPositiveSelected)
			{
				var groupEvents = Game.User.TradeShip.Voyage.SearchGroupEvent(eventModel.VoyageEvent.EventGroupId.Value);
				// Counts the group's events whose positive choice was not selected.
				var count = groupEvents.Where(e => !e.IsPositiveSelected).ToList().Count;

				// Skips the rest of the group's unselected events so the group takes one entry;
				// the clamp keeps the offset from going negative and the resulting index within
				// the list.
				d_i = Mathf.Clamp(d_i + count - 1, d_i, diaries.Count - 1);
				eventModel = diaries[d_i];
			}

			// Each staged event occupies exactly one day.
			stagingModels.Add(CreateStagingDiary(stagingCurrentDate, stagingCurrentDate, false, false, false, eventModel));
			stagingCurrentDate++;

			var smoothTermFromDiary = 0f;

			// After the last diary, the gap runs to the next event's start while events remain, or
			// to the arrival when all have ended.
			if (d_i == diaries.Count - 1)
			{
				// 航海がすべて終了していない場合
				if (!ship.Voyage.IsEndedAllEvents)
				{
					// 次にでくるイベントの確認
					var diff = ship.Voyage.NextEvent.StartAt - eventModel.VoyageEvent.EndAt;
					smoothTermFromDiary = (float)diff.TotalMinutes;
				}
				else
				{
					// 航海が完了している
					var diff = ship.Voyage.ArrivalAt - eventModel.VoyageEvent.EndAt;
					smoothTermFromDiary = (float)diff.TotalMinutes;
				}

				// まだ航海中だという残りの時間を考えて補填する形
				if (smoothTermFromDiary > smoothDate)
				{
					// 現実の時間を用いて調べる
					var diffFromNowTerm = GameTime.Now - eventModel.VoyageEvent.EndAt;
					// The gap is replaced by the whole intervals elapsed since the event ended;
					// with 60 minutes and 130 elapsed that is 2, and 0 stops the loop without a
					// smooth entry.
					var remainingDays = Mathf.FloorToInt((float)(diffFromNowTerm.TotalMinutes / smoothDate));

					// イベントでこの表示が開始される時以外は現在の時間から差を図る必要がなく
					// それ以外の時は現在航海中なのでこの if 文は成立しない
					if (remainingDays == 0)
					{
						break;
					}

					// Adding 1 keeps the term strictly above remainingDays intervals, so 1
					// interval becomes 61 minutes, passes the check below and floors back to 1
					// day.
					smoothTermFromDiary = (float)(remainingDays * smoothDate) + 1;
				}
			}
			else
			{
				var currentDiary = diaries[d_i + 1];
				// Between events, the gap runs from this event's end to the next event's start.
				smoothTermFromDiary = (float)(currentDiary.VoyageEvent.StartAt - eventModel.VoyageEvent.EndAt).TotalMinutes;
			}

			// TIPS スムーズの対応範囲は、スムーズには発生しない日記なので範囲は一つで終了
			if (smoothTermFromDiary > smoothDate)
			{
				var smoothDays = Mathf.FloorToInt(smoothTermFromDiary / smoothDate);

				var isAnyDates = false;
				if (smoothDays > 1)
				{
					isAnyDates = true;
				}

				stagingModels.Add(CreateStagingDiary(stagingCurrentDate, stagingCurrentDate + smoothDays - 1, isAnyDates, true, false, null));
				stagingCurrentDate = stagingCurrentDate + smoothDays;
			}
		}

		// 直近の日記を最初に表示する必要があるので再度逆順に並び替える
		stagingModels.Reverse();

		// Returned newest first, matching index 0 as the latest page.
		return stagingModels;
	}


	/// <summary>
	/// ステータスアップアバターリストボタン
	/// </summary>
	private void OnStatusUpAvatarListButton()
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeAbilityUpAvatarListWindow>();
		window.Initialize();
	}
}

/*
 * Drives the parade assign screen for the player's own parade. The constructor picks the member
 * cap from either the mandatory or the optional slot count and hands the parade's state to the
 * base controller. Assigning runs as a chain: confirm removing the player's own OB members, then
 * confirm and price removing foreign members, then send the assignment. Only after the assignment
 * succeeds does it charge the removal money and raise manneri for added members. Assigning an OB
 * costs crystals through a confirm window and shows a cut-in before the screen is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniPromise;

/// <summary>
/// パレード・アサイン画面コントローラ
/// </summary>
public class ParadeAssignViewController : AbstractParadeAssignViewController
{
	private ParadeModel parade;
	private ParadeAssignViewController() { }
	public ParadeAssignViewController(ParadeAssignView view, ParadeModel parade, bool isMandatory)
	{
		this.parade = parade;
		int maxAvailableAvatarCount = isMandatory ? parade.MaxMandatoryAvatarCount : parade.MaxOptionalAvatarCount;

		Initialize(
			view: view,
			isMandatory: isMandatory,
			isPrince2: parade.IsPrince2,
			maxAvailableAvatarCount: maxAvailableAvatarCount,
			currentNobleType: parade.CurrentNoble != null ? parade.CurrentNoble.NobleType : default(ParadeNobleType),
			currentMembers: parade.Members
		);

		var navigationBar = view.NavigationBar as UITitleNavigationBar;
		// 自分表示
		navigationBar.SetTitle(Localization.Get("ParadeAssignView.NavigationTitle.Own"));
	}

	/// <summary>
	/// 遊び相手の作成
	/// </summary>
	protected override ParadeMemberComparer CreateParadeMemberComparer(ParadeNobleType currentNobleType, List<EvtParadeReception> receptions, List<AvatarModel> avatars)
	{
		var comparer = base.CreateParadeMemberComparer(currentNobleType, receptions, avatars);

		// 怒らせ中なら怒らせ種別でタブを選択状態にする
		if (parade.CurrentNoble != null && parade.CurrentNoble.IsAngry)
			comparer.SetKey(parade.CurrentNoble.EvtParadeReception);

		return comparer;
	}

	/// <summary>
	/// 更新ボタン状態の更新
	/// </summary>
	protected override void UpdateDecideButton()
	{
		// 強制場の開演後は所持アバターマックスじゃないと決定ボタンを有効にしない
		if (isMandatory && parade.IsStarted && selectedMembers.Count < maxAvailableAvatarCount)
		{
			// For example, with a cap of 5 and 4 selected after the mandatory parade has started,
			// the button stays off whatever the base rule says.
			view.DecideButton.isEnabled = false;
		}
		else
		{
			base.UpdateDecideButton();
		}
	}

	/// <summary>
	/// 詳細ボタン押下
	/// </summary>
	protected override void OnDetail(ParadeAssignItem item)
	{
		// 自分だけはパレードユーザのランクを見る！
		AvatarDetailWindowInitialize(item, Game.User.Rank, false);
	}
	
	/// <summary>
	/// OBを取り除くときの警告ダイアログ
	/// </summary>
	private Promise<Unit> ConfirmRemoveOb(List<ParadeMemberModel> removeMembers)
	{
		// 解除するメンバーにOBが含まれるか
		bool contains = removeMembers.Exists(p => !p.IsForeign && p.IsOb);

		// Only the player's own OBs trigger the warning, not foreign ones; otherwise an already
		// resolved promise lets the chain go on at once.
		if (contains)
		{
			return ShowRemoveObConfirm();
		}

		return new ResolvedPromise<Unit>(Unit.Default);
	}

	/// <summary>
	/// 遊びユーザを取り除くときの警告ダイアログ、解除を選択したら消費する金額を返す
	/// </summary>
	private Promise<int> ConfirmRemoveForeign(List<ParadeMemberModel> removeMembers)
	{
		var foreignMembers = removeMembers.Where(p => p.IsForeign).ToList();

		if (foreignMembers.Count > 0)
		{
			var deferred = new Deferred<int>();

			// Cost scales with the number of foreign members removed; for example, a setting of
			// 100 with 3 foreign members asks for 300.
			int money = EvtParade.Current.setting.participationRemoveMoney * foreignMembers.Count;
			var window = ButlerUseMoneyWindow.GenerateYesNo(
				money, Localization.Format("ParadeAssignView.RemoveByMoney.Confirm", money)
			);
			window.onOK = _ =>
			{
				// Money is only checked on OK; it is deducted later by ConsumeMoney, after the
				// assignment succeeds.
				if (!Game.User.IsEnoughMoney(money))
				{
					ConfirmWindow.GenerateOK(Localization.Get("ParadeAssignView.NotEnoughMoney"), null);
					// The deferred is disposed instead of resolved, so the Done callback in Assign
					// does not run and nothing is assigned.
					deferred.Dispose();
				}
				else
				{
					deferred.Resolve(money);
				}

			};
			window.onCancel = _ => deferred.Dispose();

			return deferred;
		}
		else
		{
			// Zero means there is no money step; Assign consumes money only when the amount is
			// positive.
			return new ResolvedPromise<int>(0);
		}
	}

	/// <summary>
	/// お金を消費する
	/// </summary>
	private void ConsumeMoney(int money)
	{
		SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(UnityEngine.Vector3.zero, -money);
		Game.User.Money -= money;
	}

	/// <summary>
	/// アサイン
	/// </summary>
	protected override void Assign(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers)
	{
		// 確認、確認して実行
		ConfirmRemoveOb(removeMembers)
			.Then(_ => ConfirmRemoveForeign(removeMembers))
			.Done(money =>
			{
				// Money is consumed inside ExecuteAssign's Done, so an assignment that does not
				// succeed charges nothing.
				ExecuteAssign(addMembers, removeMembers).Done(members =>
				{
					if (money > 0)
					{
						ConsumeMoney(money);
					}
				});
            });
	}

	/// <summary>
	/// アサイン実行
	/// </summary>
	private Promise<List<ParadeMemberModel>> ExecuteAssign(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers)
	{
		// パレード・アサイン
		return parade.AssignMembers(addMembers, removeMembers, isMandatory)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ =>
			{
				// 疲れ効果の更新
				foreach (var member in addMembers)
				{
					// Manneri is raised only for added members, and only after the server call has
					// succeeded.
					FetchAndIncreaseManneri(member);
				}

				ParadeManager.Instance.UpdateMembers();
				// Members are refreshed before navigating back.
				view.navigation.Back();
			})
			.Conflict(OnConflict)
			.AddTo(view);
	}

	/// <summary>
	/// 指定したメンバーのマンネリを更新
	/// </summary>
	private void FetchAndIncreaseManneri(ParadeMemberModel member)
	{
		// OB以外はマンネリカウントアップ
		if (!member.IsOb)
		{
			// Waits for the member's avatar promise, then records this parade join on the avatar's
			// manneri entry, creating the entry if it is absent.
			member.Avatar.Done(avatar =>
			{
				var manneri = Game.User.ParadeBundle.FindOrCreateManneri(avatar.id.Value);

				manneri.JoinToParade(avatar);
			});
		}
	}

	/// <summary>
	/// OBをパレードにアサイン
	/// </summary>
	protected override void AssignOb()
	{
		int needCrystal = EvtParade.Current.setting.participationObAssignCrystal;
		var window = ButlerUseCrystalWindow.GenerateYesNo(
			needCrystal, Localization.Get("ParadeAssignView.Ob.Own.Confirm"));
		window.onUseCrystal = (apply) =>
		{
			// The crystal apply callback is invoked only after the server assignment succeeds; on
			// a conflict the window is closed before the shared conflict handler runs.
			parade.AssignOb(isMandatory)
				.WithLock(UIManager.LockType.Transparent)
				.Done(member =>
				{
					apply(needCrystal, UnityEngine.Vector3.zero);
					ParadeManager.Instance.UpdateMembers();
					// The screen is left only after the OB cut-in promise completes.
					ShowObCutin(member).Done(_ => view.navigation.Back());
				})
				.Conflict(_ => window.Close())
				.Conflict(OnConflict)
				.AddTo(view);
		};
	}
}

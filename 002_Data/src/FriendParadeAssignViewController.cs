/*
 * Assignment screen for placing the player's members into a friend's parade. The seat limit is the
 * parade's free seats plus the members it already holds, and sorting uses the friend's rank rather
 * than the player's. Assign chains an OB-removal confirmation, then a crystal-cost removal
 * confirmation, then the server call, and charges or cancels the crystal only after the server
 * result is known. OB assignment pays crystal only after the server succeeds, then plays a cut-in
 * before navigating back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UniPromise;

public class FriendParadeAssignViewController : AbstractParadeAssignViewController
{
    /// <summary>
    /// Blocks construction without a participation, which CreateParadeMemberComparer and every
    /// assignment path read.
    /// </summary>
    private FriendParadeAssignViewController() { }

    /// <summary> フレンドのパレードへの参加情報 </summary>
    ParadeParticipationSummaryModel participation;

    public FriendParadeAssignViewController(ParadeAssignView view, ParadeParticipationSummaryModel participation)
    {
        this.view = view;
        this.participation = participation;

        // Free seats plus occupied ones: 2 available and 3 members give a limit of 5.
        var maxAvailableMemberCount = participation.Parade.AvailableCount + participation.Members.Count;

        // Passes isMandatory as false, so only participation members whose IsMandatory is false
        // become original selections.
        this.Initialize(view, false, participation.Parade.IsPrince2, maxAvailableMemberCount, participation.Parade.NobleType, participation.Members);

        // Replaces the member-count summary that Initialize set up with the seat-availability
        // form.
        InitializeSummaryLabel(true);

        view.FriendUserLabel.IsActive = true;
        view.FriendUserLabel.User = participation.Parade.User;

        // タイトル変更
        var navigationBar = view.NavigationBar as UITitleNavigationBar;
        navigationBar.SetTitle(Localization.Get("ParadeAssignView.NavigationTitle.Friend"));
    }

    override protected ParadeMemberComparer CreateParadeMemberComparer(ParadeNobleType currentNobleType, List<EvtParadeReception> sourceReceptions, List<AvatarModel> avatars)
    {
        // Differs from the base version only in taking the rank category from the friend instead
        // of the player.
        var userMstRank = participation.Parade.User.MstRank; // フレンド側のランク情報を使う
        var receptions = sourceReceptions.Where(r => r.rankCategory == userMstRank.Category).ToList();
        if (!receptions.Any())
        { // プレイヤーランクとの応対が取得できなかったら最高ランクに合わせる
            var maxRankCategory = EvtParade.Current.receptions.Select(r => r.rankCategory).Max();
            receptions = EvtParade.Current.receptions.Where(r => r.rankCategory == maxRankCategory).ToList();
        }

        return new ParadeMemberComparer(currentNobleType, receptions, avatars);
    }

    /// <summary> OB削除確認 </summary>
    Promise<Unit> ConfirmRemoveOb(List<ParadeMemberModel> removeMembers)
    {
        // Removing any OB member triggers an extra confirmation before the crystal prompt.
        var existOBremove = removeMembers.Exists(p => p.IsOb == true);

        // 削除対象にOBが含まれている場合
        if (existOBremove == true)
        {
            return ShowRemoveObConfirm();
        }

        // With no OB member among the removals, an already-resolved promise lets the chain
        // continue at once.
        return new ResolvedPromise<Unit>(Unit.Default);
    }


	/// <summary> 削除確認 </summary>
	Promise<Dictionary<bool, Action>> ConfirmRemove(List<ParadeMemberModel> removeMembers)
    {
        if (removeMembers.Count > 0)
        {
            var promise = new Deferred<Dictionary<bool, Action>>();
            // The cost scales per removed member: 2 removals at a setting of 10 cost 20.
            var crystal = EvtParade.Current.setting.participationRemoveCrystal * removeMembers.Count;
            var window = ButlerUseCrystalWindow.GenerateYesNo(crystal, Localization.Get("ParadeAssignView.RemoveByCrystal.Confirm"));

            // The charge is not made here. The true action applies the charge and the false action
            // cancels it and closes the window, both deferred until the assignment result.
            window.onUseCrystal = apply =>
            {
                // クリスタルの消費は配備の成否が確定してから行う
                var actionDict = new Dictionary<bool, Action>( );
                actionDict.Add( true, () => apply(crystal, Vector3.zero) );
                actionDict.Add( false, () =>
                {
                    window.CancelUseCrystal( );
                    window.Close( );
                } );

                promise.Resolve( actionDict );
            };

            window.onCancel = confirm => promise.Dispose();

            return promise;
        }else{
            // Nothing is removed, so the dictionary is empty and neither action runs after the
            // assignment.
            var emptyDictionary = new Dictionary<bool,Action>();
            return new ResolvedPromise<Dictionary<bool,Action>>( emptyDictionary );
        }
    }

    /// <summary> 配備する </summary>
    protected override void Assign(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers)
    {
        // If either confirmation is cancelled its promise is disposed, so ExecuteAssign is never
        // reached.
        ConfirmRemoveOb(removeMembers)
            .Then(_ => ConfirmRemove(removeMembers))
            .Done(actionDict => ExecuteAssign(addMembers, removeMembers).Done(_ =>
			{
				// On success the crystal charge is applied; on conflict it is cancelled.
				if( actionDict.ContainsKey( true ) )
				{
					actionDict[true]();
				}
			}).Conflict(_ =>
			{
				if( actionDict.ContainsKey( false ) )
				{
					actionDict[false]( );
				}
			})
        );
    }

    Promise<ParadeParticipationSummaryModel> ExecuteAssign(List<ParadeMemberModel> addMembers,List<ParadeMemberModel> removeMembers)
    {
        // On success the cached participation and the manager's participations are refreshed
        // before stepping back; conflicts go to OnConflict.
        return participation.AssignMembers(addMembers, removeMembers)
                            .WithLock(UIManager.LockType.Transparent)
                            .Done(_ =>
			{ // キャッシュを更新する
				Game.User.ParadeBundle.UpdateParticipation(participation);

				// フレンド編成まわり
				ParadeManager.Instance.UpdateParticipations();

				view.navigation.Back();
			}).Conflict(OnConflict)
                            .AddTo(view);
    }

    /// <summary> フレンドのパレードへのOB配備 </summary>
    protected override void AssignOb()
    {
        var crystal = EvtParade.Current.setting.participationObAssignCrystal;
        var confirmMessage = Localization.Get("ParadeAssignView.Ob.Friend.Confirm");
        var window = ButlerUseCrystalWindow.GenerateYesNo(crystal, confirmMessage);

        window.onUseCrystal = apply =>
               participation
                   .AssignOb()
                   .WithLock(UIManager.LockType.Transparent)
                   .Conflict(_ =>
			{
				// On conflict the crystal window is closed first, then OnConflict shows the
				// message.
				window.Close();
			})
                   .Conflict(OnConflict)
                   .Done(member =>
			{
				// Crystal is charged only after the server returns the OB member; the screen steps
				// back once the cut-in window closes.
				apply(crystal, Vector3.zero);

				Game.User.ParadeBundle.UpdateParticipation(participation);
				ParadeManager.Instance.UpdateParticipations();
				ShowObCutin(member).Done(_ =>
				{
					view.navigation.Back();
				});
			})
                   .AddTo(view);
    }

    /// <summary> 詳細展開 </summary>
    protected override void OnDetail(ParadeAssignItem item)
    {
        // Uses the friend's rank and the seat-availability label type in the detail window.
        AvatarDetailWindowInitialize(item, participation.Parade.User.MstRank, true);
    }
}

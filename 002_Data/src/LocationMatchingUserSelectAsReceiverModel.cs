/*
 * Receiver side of location matching: Start creates a room and registers as a receiver with that
 * room's id, and Choose waits until the picked user is in the room before MatchFound locks the
 * room to both users. If the lock keeps the matcher, CheckMarriageWith runs, then this model is
 * disposed and a LocationMatchingAvatarSelectModel is resolved; otherwise it cancels and rejects.
 * Promises and subscriptions go into disposables so Dispose or Cancel tears them down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using ZaldeTia;
using Api;
using SocketIO;
using System.Linq;

public class LocationMatchingUserSelectAsReceiverModel : LocationMatchingUserSelectModel {

	public LocationMatchingUserSelectAsReceiverModel(UserModel user, SailsIO sails) : base(user, sails)
	{

	}

	public override Promise<LocationMatchingCreateResult> Start(DateTime dateTime)
	{
		return room.Create().AddTo(disposables).Then((r) => {
			// The room id comes from the created room, so registering as a receiver can only
			// happen after room.Create resolves.
			return Search(new Deferred<LocationMatchingCreateResult>(), dateTime, r.Id);
		}).AddTo(disposables);
	}

	public Promise<LocationMatchingCreateResult> Search(Deferred<LocationMatchingCreateResult> deferred, DateTime dateTime, int roomId)
	{
		LocationMatchingApi.CreateAsReceiver(dateTime, roomId).Done ((createResult) => {
			deferred.Resolve(createResult);
		}).Fail((e) => {
			deferred.Reject(e);
		}).AddTo(disposables);

		return deferred;
	}

	public override Promise<LocationMatchingAvatarSelectModel> Choose(LocationMatchingUserModel matcher)
	{
		var deferred = new Deferred<LocationMatchingAvatarSelectModel>();

		// Checking current members first covers a matcher who joined before Choose was called;
		// otherwise only a join message from that user triggers the match.
		if (room.UserIds.Contains(matcher.UserId)) {
			// 相手がもう入室済み
			MatchFound(matcher, deferred);
		} else {
			room.JoinedAsObservable().Subscribe((msg) => {
				if (msg.senderId == matcher.UserId) {
					MatchFound(matcher, deferred);
				}
			}).AddTo(disposables);
		}

		return deferred;
	}
	
	private void MatchFound(LocationMatchingUserModel matcher, Deferred<LocationMatchingAvatarSelectModel> deferred) {
		LocationMatchingApi.Delete();

		List<int> userIds = new List<int>() { user.Id, matcher.UserId };

		room.Lock(userIds).Done((msg) => {
			// 結婚チェック
			if( msg.userIds.Contains(matcher.UserId) )
			{
				var cancelDisposable = matcher.CheckMarriageWith(user)
					.Done((f) => {
						Dispose();
					})
					.Done((f) => {
						deferred.Resolve( new LocationMatchingAvatarSelectModel(matcher, this));
					});
				
				cancelDisposable.AddTo(disposables);
			}
			else
			{
				Cancel();
				deferred.Reject(new Exception("Match Disappeared"));
			}
		}).AddTo( disposables);
	}

}

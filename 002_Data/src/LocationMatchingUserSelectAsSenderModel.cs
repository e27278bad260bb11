/*
 * Sender side of location matching: Start registers as a sender without a room, and Choose joins
 * the matcher's room and waits for the room to be locked. If the lock includes this user,
 * CheckMarriageWith runs, then the model is disposed and a LocationMatchingAvatarSelectModel is
 * resolved; otherwise it cancels and rejects with a localized mismatch error.
 */
using System;
using UnityEngine;
using UniRx;
using UniPromise;
using ZaldeTia;
using Api;
using System.Linq;

public class LocationMatchingUserSelectAsSenderModel : LocationMatchingUserSelectModel {
	
	public LocationMatchingUserSelectAsSenderModel(UserModel user, SailsIO sails) : base(user, sails)
	{
	
	}

	public override Promise<LocationMatchingCreateResult> Start(DateTime dateTime)
	{
		return Search(new Deferred<LocationMatchingCreateResult>(), dateTime);;
	}

	public Promise<LocationMatchingCreateResult> Search(Deferred<LocationMatchingCreateResult> deferred, DateTime dateTime)
	{
		LocationMatchingApi.CreateAsSender(dateTime).Done ((createResult) => {
			deferred.Resolve(createResult);
		}).Fail ((e) => {
			deferred.Reject(e);
		}).AddTo(disposables);;

		return deferred;
	}

	public override Promise<LocationMatchingAvatarSelectModel> Choose(LocationMatchingUserModel matcher)
	{
		var deferred = new Deferred<LocationMatchingAvatarSelectModel>();

		// A failed join cancels the selection and rejects with a localized no-user error.
		room.Join( 
			matcher.RoomId.Value
		).Fail ((e) => {
			Cancel();
			deferred.Reject( new System.Exception(Localization.Get("LocationMatching.Error.NoUser")));
		}).AddTo( disposables);

		room.LockedAsObservable().Subscribe((msg) => {
			// 結婚チェック
			if( msg.userIds.Contains(user.Id) )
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
				deferred.Reject(new Exception( Localization.Get("LocationMatching.Error.Mismatch") ));
			}
		});

		return deferred;
	}

}

/*
 * Shared base for the receiver and sender selection models, built over a SocketEventHandler for
 * the user's socket connection and holding a matchers list and a two-second searchInterval.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Api;
using UniRx;
using UniPromise;
using ZaldeTia;
using SocketIO;

public abstract class LocationMatchingUserSelectModel : LocationMatchingModel {
	protected List<LocationMatchingUserModel> matchers;
	protected TimeSpan searchInterval = TimeSpan.FromSeconds(2);

	public LocationMatchingUserSelectModel(UserModel user, SailsIO sails) : base(user, new SocketEventHandler(sails, user.Id))
	{
		matchers = new List<LocationMatchingUserModel>();
	}

	public abstract Promise<LocationMatchingCreateResult> Start(DateTime dateTime);

	public abstract Promise<LocationMatchingAvatarSelectModel> Choose( LocationMatchingUserModel matcher);

	/// <summary>
	/// Disposes subscriptions first, then leaves the room if connected; an unconnected room is only
	/// disposed and an already resolved promise is returned.
	/// </summary>
	public Promise<Unit> Cancel()
	{
		Dispose();
		if (room.IsConnected) {
			return room.Leave();

		} else {
			room.Dispose();
			return new ResolvedPromise<Unit>(Unit.Default);
		}
	}

	public IObservable<Unit> RoomClosedAsObservable()
	{
		return room.ClosedAsObservable();
	}

	public override void Dispose()
	{
		base.Dispose();
		matchers.Clear();
		LocationMatchingApi.Delete();
	}

}

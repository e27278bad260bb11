/*
 * Wraps a friend parade record from the server. The record's fields are read-only except the
 * optional avatar count. The summary and user models are rebuilt each time the record is replaced.
 * Two static calls fetch paged participation summaries from the participation API.
 */
using System;
using UniLinq;
using UniRx;
using UniPromise;
using Data;
using Model;

public class FriendParadeModel : IIdentifiedModel
{
	Data.FriendParade data;

	public FriendParadeModel (FriendParade data)
	{
		Update (data);
	}

	public int Id { get { return data.id; } }

	public ParadeNobleType NobleType { get { return data.nobleType; } }

	public int OptionalAvatarCount
	{
		get { return data.optionalAvatarCount; }
		set { data.optionalAvatarCount = value; }
	}

	/// <summary>
	/// Remaining optional slots, e.g. max 5 with 3 used gives 2; no lower bound is applied when
	/// OptionalAvatarCount is set.
	/// </summary>
	public int AvailableCount { get { return data.maxOptionalAvatarCount - data.optionalAvatarCount; } }

	public TimeSpan ElapsedTime
	{
		get {
			// Once the parade has ended, elapsed time stops at the full run length, endAt minus
			// startedAt, instead of growing with GameTime.Now.
			if (data.endAt < GameTime.Now)
				return data.endAt - data.startedAt;
			return GameTime.Now - data.startedAt;
		}
	}

	public ParadeSummaryModel Summary { get; private set; }
	public ParadeUserModel User { get; private set; }
	public bool IsPrince2 { get { return data.isPrince2; } }


	/// <summary>
	/// Builds fresh summary and user models, so references held to the old ones no longer follow
	/// later data.
	/// </summary>
	public void Update (FriendParade data)
	{
		this.data = data;
		this.Summary = new ParadeSummaryModel (data.summary);
		this.User = new ParadeUserModel (data.user);
	}

	public static Promise<ParadeParticipationSummaryPagerModel> Participables (int page)
	{
		return Api.ParadeParticipationApi.Participables(page)
			.Select (d => new ParadeParticipationSummaryPagerModel (d));
	}

	public static Promise<ParadeParticipationSummaryPagerModel> Participations (int page)
	{
		return Api.ParadeParticipationApi.Index(page)
			.Select (d => new ParadeParticipationSummaryPagerModel (d));
	}
}

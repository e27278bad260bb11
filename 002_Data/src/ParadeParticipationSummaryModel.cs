/*
 * Wraps a parade participation summary together with its parade, and sends member assignments to
 * the participation API. Each successful call refreshes this model from the response. It then
 * shifts the parade's OptionalAvatarCount by the net number of avatars added, so the count stays
 * current without refetching the parade.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniPromise;
using Data;

public class ParadeParticipationSummaryModel : ParadeParticipationModel
{
	public FriendParadeModel Parade { get; private set; }

	public ParadeParticipationSummaryModel(ParadeParticipationSummary data) : base(data)
	{
		Parade = new FriendParadeModel(data.parade);
	}

	public Promise<ParadeParticipationSummaryModel> AssignMembers(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers)
	{
		var addAvatarIds = addMembers.Select(a => a.AvatarId.Value).ToList();
		// A new participation is created with the added avatars only; removeMembers is not used on
		// this path.
		if (IsNew) {
			return Api.ParadeParticipationApi.Create(Parade, addAvatarIds).Select(data => {
				Update(data);
				Parade.OptionalAvatarCount += addAvatarIds.Count;
				return this;
			});
		}

		// Removals are sent as member Ids rather than avatar ids. For example, 3 added and 1
		// removed grows the count by 2.
		var removeIds = removeMembers.Select(p => p.Id.Value).ToList();
		var diffCount = addAvatarIds.Count - removeIds.Count;

		return Api.ParadeParticipationApi.AssignMembers(this, addAvatarIds, removeIds).Select(data => {
			Update(data);
			Parade.OptionalAvatarCount += diffCount;
			return this;
		});
	}

	public Promise<ParadeMemberModel> AssignOb()
	{
		if (IsNew) {
			return Api.ParadeParticipationApi.CreateWithOb(Parade).Select(data => {
				Update(data.participation);
				Parade.OptionalAvatarCount += 1;
				// Find returns null if no refreshed member carries the avatar id the server
				// assigned.
				return Members.Find(m => m.AvatarId == data.assignedAvatarId);
			});
		}

		return Api.ParadeParticipationApi.AssignOb(this).Select(data => {
			Update(data.participation);
			Parade.OptionalAvatarCount += 1;
			return Members.Find(m => m.AvatarId == data.assignedAvatarId);
		});
	}
}

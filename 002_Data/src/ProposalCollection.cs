/*
 * Keeps the player's proposals split into a sent list and a received list, filled from a model
 * list or downloaded by Reload. A proposal goes into a list according to whether it carries a
 * toAvatar or a fromAvatar, and it may sit in both. Queries then match avatars against the ids in
 * one list or in both.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class ProposalCollection : IEnumerable<ProposalModel>
{
	bool ready;
	List<ProposalModel> sent = new List<ProposalModel>();
	List<ProposalModel> received = new List<ProposalModel>();

	public ProposalCollection()
	{
		sent = new List<ProposalModel>();
		received = new List<ProposalModel>();
		ready = true;
	}
	public ProposalCollection(IEnumerable<ProposalModel> models) : this() { Separate(models); }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	public List<ProposalModel> Sent { get { return sent; } }
	public List<ProposalModel> Received { get { return received; } }
	public bool IsReady { get { return ready; } }

	/// <summary>
	/// Assigns fresh lists, so any references taken earlier from Sent or Received keep the old
	/// contents.
	/// </summary>
	void Separate(IEnumerable<ProposalModel> models)
	{
		sent = new List<ProposalModel>();
		received = new List<ProposalModel>();
		if (models != null) {
			foreach (var model in models) {
				Add(model);
			}
		}
	}

	public IEnumerator<ProposalModel> GetEnumerator()
	{
		foreach (var model in ToList()) {
			yield return model;
		}
	}

	/// <summary>
	/// IsReady reads false from this call until the download callback has replaced the lists.
	/// onDownloaded runs after ready is set back to true.
	/// </summary>
	public void Reload(Action<ProposalCollection> onDownloaded = null)
	{
		ready = false;
		ProposalModel.Proposals().Done(models => {
			Separate(models);
			ready = true;
			if (onDownloaded != null) onDownloaded(this);
		});
	}

	void Add(ProposalModel model)
	{
		// Removing first means a proposal with a known id replaces its earlier copy instead of
		// being listed twice.
		Remove(model);
		if (model.IsSent) sent.Add(model);
		if (model.IsReceived) received.Add(model);
	}

	public void Remove(ProposalModel model)
	{
		// Without an id, matching falls back to List.Remove, which drops only the first equal
		// entry in each list.
		if (model.id != null) {
			sent.RemoveAll(m => m.id == model.id);
			received.RemoveAll(m => m.id == model.id);
		} else {
			sent.Remove(model);
			received.Remove(model);
		}
	}

	public void RemoveIds(Predicate<ProposalModel> pred)
	{
		// Enumeration walks a copy made by ToList, so removing inside the loop does not disturb
		// it.
		foreach (var model in this) {
			if (pred != null && pred(model)) {
				Remove(model);
			}
		}
	}

	public bool Proposing(AvatarModel avatar)
	{
		if (avatar == null) return false;
		if (avatar.id == null) return false;
		return sent.Exists(p => p.fromAvatarId == avatar.id);
	}

	public bool IsMyAvatarHesitant()
	{
		return received.Exists(p => p.Hesitant);
	}

	public ProposalModel FindReceived(AvatarModel avatar)
	{
		return received.Find(p => p.toAvatarId == avatar.id);
	}

	public bool SentExists(AvatarModel avatar)
	{
		return sent.Exists(p => p.fromAvatarId == avatar.id);
	}

	public bool Hesitant(AvatarModel avatar)
	{
		return received.Exists(p => p.Hesitant && p.toAvatarId == avatar.id);
	}

	public bool Pending(AvatarModel avatar)
	{
		return received.Exists(p => p.Pending && p.toAvatarId == avatar.id);
	}

	public List<ProposalModel> ToList()
	{
		var results = new List<ProposalModel>();
		results.AddRange(sent);
		results.AddRange(received);
		return results;
	}

	public List<ProposalModel> SelectOfferedModels(AvatarModel avatar)
	{
		return ToList().FindAll(m => m.toAvatarId == avatar.id && (m.Pending || m.Hesitant));
	}

	public bool ExistOffered(AvatarModel avatar)
	{
		return SelectOfferedModels(avatar).Count > 0;
	}
}
public class ProposalResultPoint
{
	public int exp;
	public int rankPoint;
}

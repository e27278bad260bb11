/*
 * Sorts parade members by a score cached per avatar id. The score depends on a key (charm or a
 * noble type) and, for noble keys, a sub key. Changing the key or sub key through the properties,
 * SetKey or a constructor rebuilds the cache from the shared receptions and avatars lists, so
 * Compare only does dictionary lookups. Butlers and members missing from the cache score zero, and
 * the order only swaps the compared arguments.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ParadeMemberComparer : IComparer<ParadeMemberModel> {

	public enum Key : int {
		Charm,     // 魅力
		Minister,  // 大臣
		Princess,  // 王女
		Prince,    // 王太子
		Prince2,   // 第二王子
		Queen,     // 女王
		King       // 国王
	}

	public enum SubKey : int {
		Recommend,
		Hospitality,
		Persuade,
		Negotiation,
		Enticement,
		Inveigle
	}

	public enum Order : int {
		Ascending,
		Descending
	}


	/// <summary>
	/// Both lists are shared by reference with any copy made by the copy constructor.
	/// </summary>
	List<EvtParadeReception> receptions;
	List<AvatarModel> avatars;
	/// <summary>
	/// Score per avatar id for the current key and sub key, cleared and refilled by
	/// UpdateFulfillments.
	/// </summary>
	Dictionary<int, float> fulfillments = new Dictionary<int, float>();
	Key key;
	SubKey subKey;


	public ParadeMemberComparer (
		ParadeNobleType nobleType,
		List<EvtParadeReception> receptions,
		List<AvatarModel> avatars)
	{
		this.receptions = receptions;
		this.avatars = avatars;
		// New comparers start descending with the Recommend sub key. A noble type without its own
		// key falls back to Charm.
		CurrentOrder = Order.Descending;
		key = DefaultKey (nobleType);
		subKey = SubKey.Recommend;
		UpdateFulfillments ();
	}


	/// <summary>
	/// Copies key, sub key and order but shares both lists, then builds its own cache.
	/// </summary>
	public ParadeMemberComparer (ParadeMemberComparer src)
	{
		receptions = src.receptions;
		avatars = src.avatars;
		key = src.key;
		subKey = src.subKey;
		CurrentOrder = src.CurrentOrder;
		UpdateFulfillments ();
	}


	public Key CurrentKey
	{
		set {
			key = value;
			UpdateFulfillments ();
		}
		get { return key; }
	}


	public SubKey CurrentSubKey
	{
		set {
			subKey = value;
			UpdateFulfillments ();
		}
		get { return subKey; }
	}


	/// <summary>
	/// Null for Charm, which has no noble type.
	/// </summary>
	public ParadeNobleType? NobleTypeFromCurrentKey {
		get {
			switch (key) {
			case Key.King: return ParadeNobleType.King;
			case Key.Minister: return ParadeNobleType.Minister;
			case Key.Prince: return ParadeNobleType.Prince;
      case Key.Prince2: return ParadeNobleType.Prince2;
			case Key.Princess: return ParadeNobleType.Princess;
			case Key.Queen: return ParadeNobleType.Queen;
			default: return null;
			}
		}
	}


	/// <summary>
	/// Null for Recommend, which covers all receptions of the key's noble type rather than one
	/// reception type.
	/// </summary>
	public EvtParadeReception.ReceptionType? ReceptionTypeFromCurrentSubKey {
		get {
			switch (subKey) {
			case SubKey.Enticement: return EvtParadeReception.ReceptionType.Enticement;
			case SubKey.Hospitality: return EvtParadeReception.ReceptionType.Hospitality;
			case SubKey.Inveigle: return EvtParadeReception.ReceptionType.Inveigle;
			case SubKey.Negotiation: return EvtParadeReception.ReceptionType.Negotiation;
			case SubKey.Persuade: return EvtParadeReception.ReceptionType.Persuade;
			default: return null;
			}
		}
	}


	public Order CurrentOrder {
		set;
		get;
	}


	public bool IsCharmKey {
		get { return key == Key.Charm; }
	}


	public bool IsRecommendSubKey {
		get { return subKey == SubKey.Recommend; }
	}


	public bool IsAsc {
		get { return CurrentOrder == Order.Ascending; }
	}


	public bool IsDesc {
		get { return CurrentOrder == Order.Descending; }
	}


	/// <summary>
	/// Takes the key from the reception's noble type and the sub key from its reception type. Any
	/// other reception type leaves the sub key unchanged. The fields are set directly, so the cache
	/// is rebuilt once rather than after each assignment.
	/// </summary>
	public void SetKey(EvtParadeReception reception)
	{
		key = DefaultKey (reception.nobleType);
		switch (reception.receptionType) {
		case EvtParadeReception.ReceptionType.Hospitality: subKey = ParadeMemberComparer.SubKey.Hospitality; break;
		case EvtParadeReception.ReceptionType.Persuade: subKey = ParadeMemberComparer.SubKey.Persuade; break;
		case EvtParadeReception.ReceptionType.Negotiation: subKey = ParadeMemberComparer.SubKey.Negotiation; break;
		case EvtParadeReception.ReceptionType.Enticement: subKey = ParadeMemberComparer.SubKey.Enticement; break;
		case EvtParadeReception.ReceptionType.Inveigle: subKey = ParadeMemberComparer.SubKey.Inveigle; break;
		}
		UpdateFulfillments ();
	}


	ParadeMemberComparer.Key DefaultKey(ParadeNobleType nobleType)
	{
		switch (nobleType) {
		case ParadeNobleType.Minister: return ParadeMemberComparer.Key.Minister;
		case ParadeNobleType.Princess: return ParadeMemberComparer.Key.Princess;
		case ParadeNobleType.Prince: return ParadeMemberComparer.Key.Prince;
    case ParadeNobleType.Prince2: return ParadeMemberComparer.Key.Prince2;
		case ParadeNobleType.Queen: return ParadeMemberComparer.Key.Queen;
		case ParadeNobleType.King: return ParadeMemberComparer.Key.King;
		default: return ParadeMemberComparer.Key.Charm;
		}
	}


	void UpdateFulfillments()
	{
		fulfillments.Clear ();
		// Charm uses each avatar's charm ability and ignores the sub key.
		if (CurrentKey == ParadeMemberComparer.Key.Charm) {
			foreach (var a in avatars) {
				// Add throws on a repeated avatar id, so each id must appear once in avatars.
				fulfillments.Add (a.id.Value, a.ability.charm);
			}
		}
		else {
			// IsMatch keeps receptions for the current noble key and, unless the sub key is
			// Recommend, the matching reception type. Verify then throws if two kept receptions
			// share a reception type.
			List<EvtParadeReception> reps = receptions.FindAll(r => IsMatch(r));
			Verify (reps);
			// Recommend sums AptitudeScore over every matched reception: two receptions scoring 3
			// and 5 for an avatar give it 8. Other sub keys use AptitudeValue from the single
			// matched reception.
			if (CurrentSubKey == SubKey.Recommend) {
				foreach (var avatar in avatars) {
					fulfillments.Add (avatar.id.Value, reps.Sum (r => r.AptitudeScore (avatar)));
				}
			}
			else {
				var reception = reps [0];
				foreach (var a in avatars) {
					fulfillments.Add (a.id.Value, reception.AptitudeValue (a));
				}
			}
		}
	}


	bool IsMatch(EvtParadeReception reception)
	{
		// Each check only rejects. Charm and Recommend have no check, so they let every reception
		// through on their axis.
		if (CurrentKey == ParadeMemberComparer.Key.Minister && reception.nobleType != ParadeNobleType.Minister) { return false; }
		if (CurrentKey == ParadeMemberComparer.Key.Princess && reception.nobleType != ParadeNobleType.Princess) { return false; }
		if (CurrentKey == ParadeMemberComparer.Key.Prince && reception.nobleType != ParadeNobleType.Prince) { return false; }
    if (CurrentKey == ParadeMemberComparer.Key.Prince2 && reception.nobleType != ParadeNobleType.Prince2) { return false; }
		if (CurrentKey == ParadeMemberComparer.Key.Queen && reception.nobleType != ParadeNobleType.Queen) { return false; }
		if (CurrentKey == ParadeMemberComparer.Key.King && reception.nobleType != ParadeNobleType.King) { return false; }

		if (CurrentSubKey == ParadeMemberComparer.SubKey.Hospitality && reception.receptionType != EvtParadeReception.ReceptionType.Hospitality) { return false; }
		if (CurrentSubKey == ParadeMemberComparer.SubKey.Persuade && reception.receptionType != EvtParadeReception.ReceptionType.Persuade) { return false; }
		if (CurrentSubKey == ParadeMemberComparer.SubKey.Negotiation && reception.receptionType != EvtParadeReception.ReceptionType.Negotiation) { return false; }
		if (CurrentSubKey == ParadeMemberComparer.SubKey.Enticement && reception.receptionType != EvtParadeReception.ReceptionType.Enticement) { return false; }
		if (CurrentSubKey == ParadeMemberComparer.SubKey.Inveigle && reception.receptionType != EvtParadeReception.ReceptionType.Inveigle) { return false; }

		return true;
	}


	void Verify(List<EvtParadeReception> list)
	{
		foreach(var reception in list) {
			// Compares by reference, so a reception never conflicts with itself; two distinct
			// receptions with the same reception type throw.
			if (list.Exists (r => reception != r && reception.receptionType == r.receptionType)) {
				throw new Exception ("EvtParadeReception: same receptionType repeat.");
			}
		}
	}


	public float GetFulfillment(ParadeMemberModel member)
	{
		// Butlers score 0 without AvatarId being read.
		if (member.IsButler) { return 0.0f; }
		return GetFulfillment (member.AvatarId.Value);
	}


	float GetFulfillment(int avatarId)
	{
		if ( ! fulfillments.ContainsKey (avatarId)) {
			return 0.0f;
		}
		return fulfillments [avatarId];
	}


	/// <summary>
	/// Descending swaps the arguments instead of negating the result. Scores 2 and 7 compare as -1
	/// ascending, putting 2 first, and as 1 descending, putting 7 first.
	/// </summary>
	public int Compare(ParadeMemberModel pa, ParadeMemberModel pb)
	{
		if (CurrentOrder == Order.Ascending) {
			var fa = GetFulfillment (pa);
			var fb = GetFulfillment (pb);
			return fa.CompareTo (fb); 
		}
		else {
			var fa = GetFulfillment (pb);
			var fb = GetFulfillment (pa);
			return fa.CompareTo (fb); 
		}
	}
}

/*
 * Acts on a single university entry. The calls can list gifts, cancel the entry, give, change or
 * activate a gift (with or without crystals), and confirm the result. Each per-entry path is built
 * with MakePath from basePath, the entry's id and an action name. Gift calls send only gift_id and
 * most resolve with a GiftUpdate. ActivateGift resolves with Unit, and Confirm returns the
 * EntryResult through Delete.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using System.Collections.Generic;
using ZaldeTia;
using Model;
using Data;

namespace Api
{
	public class UniversityEntryApi : ServerApi
	{
		const string basePath = "/api/university_entries";
		/// <summary>
		/// This call is not tied to one entry, so the path has no id.
		/// </summary>
		public static Promise<List<UniversityGiftModel>> Gifts(){
			return Get<List<UniversityGiftModel>>(MakePath(basePath, "gifts"));
		}
		public static Promise<Unit> Cancel(UniversityEntryModel entry)
		{
			return Delete (MakePath(basePath, entry.id, "cancel")).AsUnit ();
		}
		public static Promise<UniversityEntryModel.GiftUpdate> Gift(UniversityEntryModel entry, UniversityGiftModel gift)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("gift_id", gift.id.Value);

			// Gift, GiftWithCrystal and ChangeGift send the same form and differ only in the
			// action name at the end of the path.
			return Patch<UniversityEntryModel.GiftUpdate> (MakePath(basePath, entry.id, "gift"), param);
		}
		public static Promise<UniversityEntryModel.GiftUpdate> GiftWithCrystal(UniversityEntryModel entry, UniversityGiftModel gift)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("gift_id", gift.id.Value);

			return Patch<UniversityEntryModel.GiftUpdate> (MakePath(basePath, entry.id, "gift_with_crystal"), param);
		}
		public static Promise<UniversityEntryModel.GiftUpdate> ChangeGift(UniversityEntryModel entry, UniversityGiftModel gift)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("gift_id", gift.id.Value);
			return Patch<UniversityEntryModel.GiftUpdate> (MakePath(basePath, entry.id, "change_gift"), param);
		}
		public static Promise<Unit> ActivateGift(UniversityEntryModel entry, UniversityGiftModel gift)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("gift_id", gift.id.Value);

			return Patch(MakePath(basePath, entry.id, "activate_gift"), param).AsUnit ();
		}
		/// <summary>
		/// Confirm uses Delete and returns an EntryResult rather than Unit.
		/// </summary>
		public static Promise<UniversityEntryModel.EntryResult> Confirm(UniversityEntryModel entry)
		{
			return Delete<UniversityEntryModel.EntryResult> (MakePath(basePath, entry.id, "confirm"));
		}
	}
}

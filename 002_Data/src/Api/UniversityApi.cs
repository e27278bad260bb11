/*
 * Wraps the university endpoints. These cover listing, refreshing ranks and entry counts, entering
 * an avatar (with or without crystals), graduating with crystals, receiving a report, and reading
 * top summaries for a user. Paths are built from the basePath constant, either with MakePath or
 * with string.Format over university and avatar ids. The rank and count refreshes resolve with
 * PartialUpdate lists rather than full models.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using System;
using System.Collections.Generic;
using ZaldeTia;
using Model;
using Data;

namespace Api
{
	public class UniversityApi : ServerApi
	{
		const string basePath = "/api/universities";
		public static Promise<UniversityCollection> Index()
		{
			return Get<UniversityCollection> (basePath);
		}
		/// <summary>
		/// Collects the entry ids of every university in the collection under one repeated
		/// "entry_ids[]" key, so a single request covers all of them.
		/// </summary>
		public static Promise<List<UniversityModel.PartialUpdate>> LatestRanks(UniversityCollection universities)
		{
			WWWForm param = new WWWForm ();

			foreach(UniversityModel university in universities)
			{
				// Universities without entries add nothing. If none have entries, the Get is sent
				// with an empty form.
				if(university.entries.Count == 0) continue;
				university.entries.ForEach ((UniversityEntryModel entry) => param.AddField ("entry_ids[]", entry.id.Value));
			}

			return Get<List<UniversityModel.PartialUpdate>> (MakePath(basePath, "latest_ranks"), param);
		}
		public static Promise<List<UniversityModel.PartialUpdate>> EntryCounts(UniversityCollection canEntries)
		{
			WWWForm param = new WWWForm();
			// Sends one "ids[]" field per university in the given collection.
			canEntries.ForEach((UniversityModel university) => param.AddField("ids[]", university.id.Value));
			return Get<List<UniversityModel.PartialUpdate>>(MakePath(basePath, "entry_counts"), param);
		}
		public static Promise<UniversityEntryModel> Entry(UniversityModel university, AvatarModel avatar)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("avatar_id", avatar.id.Value);
			// For university 5 the path is "/api/universities/5/entry", with the avatar id in the
			// form.
			return Post<UniversityEntryModel> (string.Format("{0}/{1}/entry", basePath, university.id.Value), param);
		}
		public static Promise<UniversityEntryModel> EntryWithCrystal(UniversityModel university, AvatarModel avatar)
		{
			var param = new WWWForm ();
			param.AddField ("avatar_id", avatar.id.Value);
			return Post<UniversityEntryModel> (string.Format("{0}/{1}/entry_with_crystal", basePath, university.id.Value), param);
		}
		public static Promise<UniversityDegreeModel> GraduateWithCrystal(UniversityModel university, AvatarModel avatar)
		{
			// Both ids go into the path and no form is sent. University 5 and avatar 9 give
			// ".../5/avatars/9/graduate_with_crystal".
			return Patch<UniversityDegreeModel> (string.Format ("{0}/{1}/avatars/{2}/graduate_with_crystal", basePath, university.id.Value, avatar.id.Value));
		}
		public static Promise<UniversityReportModel> Receive(UniversityModel university, AvatarModel avatar)
		{
			return Patch<UniversityReportModel> (string.Format ("{0}/{1}/avatars/{2}/receive", basePath, university.id.Value, avatar.id.Value));
		}
		public static Promise<List<UniversityModel.UserUniversity>> TopSummary(UserModel user)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("user_id", user.Id);
			// Uses a literal path that equals basePath plus "/top_summary".
			return Get<List<UniversityModel.UserUniversity>>("/api/universities/top_summary", param);
		}
		public static Promise<AvatarCollection> Tops(UserModel user, Model.MstUniversity mstUniversity)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("user_id", user.Id);
			param.AddField ("mst_university_id", mstUniversity.Id);
			return Get<AvatarCollection>("/api/universities/tops", param);
		}
	}
}

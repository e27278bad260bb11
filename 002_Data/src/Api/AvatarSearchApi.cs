/*
 * Builds the forms for finding other avatars: suggestions for one avatar, a filtered marriage
 * search, a paged list of clarified singles and lookup by avatar code. Every method sends a GET
 * with the filters in the form. Any filter the caller left unset is left out.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AvatarSearchApi : ServerApi {
		static readonly string path = "/api/avatars/search";
		public static Promise<List<AvatarSearchModel>> Suggest(AvatarModel avatar, AvatarModel.Gender gender) {
			var param = new WWWForm ();
			param.AddField ("gender", (int)gender);
			param.AddField ("avatar_id", avatar.id.Value);
			return Get<List<AvatarSearchModel>> (path + "/suggest", param);
		}
		/// <summary>
		/// 婚活で検索
		/// </summary>
		public static Promise<List<AvatarSearchModel>> Search(
			int ageMin, 
			int ageMax, 
			AvatarModel.Gender gender, 
			Model.MstRank.Categories rankCategory, 
			Skill.Type skill1Type,
			int skill1Level,
			Skill.Type skill2Type,
			int skill2Level,
			Skill.Type skill3Type,
			int skill3Level,
			bool marriageActivity) {
			var param = new WWWForm ();
			param.AddField ("gender", (int)gender);
			param.AddField ("rank_category", (int)rankCategory);
			// An age bound of 0 or less counts as unset and is not sent, so ageMin 0 with ageMax
			// 30 sends only age_max=30.
			if (ageMin > 0) {
				param.AddField ("age_min", ageMin);
			}
			if (ageMax > 0) {
				param.AddField ("age_max", ageMax);
			}
			if (marriageActivity) {
				param.AddField("marriage_activity", "true");
			}
			// Skill.Type.TypeCount marks an empty slot. Slots keep their fixed index, so filling
			// only slots 1 and 3 sends skill[0] and skill[2] with no skill[1].
			if (skill1Type != Skill.Type.TypeCount) {
				param.AddField ("skill[0][type_id]", (int)skill1Type);
				param.AddField ("skill[0][level]", skill1Level);
			}
			if (skill2Type != Skill.Type.TypeCount) {
				param.AddField ("skill[1][type_id]", (int)skill2Type);
				param.AddField ("skill[1][level]", skill2Level);
			}
			if (skill3Type != Skill.Type.TypeCount) {
				param.AddField ("skill[2][type_id]", (int)skill3Type);
				param.AddField ("skill[2][level]", skill3Level);
			}
			return Get<List<AvatarSearchModel>> (path, param);
		}
		/// <summary>
		/// 確定済み独身者検索
		/// </summary>
		// /api/avatars/search/clarified_singles
		public static Promise<AvatarSearchPagerModel> ClarifiedSingles(int page, AvatarModel model) {
			// Sends the gender opposite to the searching avatar's, as Search and Suggest do.
			var gender = model.IsMale ? AvatarModel.Gender.Female : AvatarModel.Gender.Male;
			var param = new WWWForm ();
			param.AddField ("gender", (int)gender);
			// page is sent as given; the resolved value wraps the Data.Pager response in an
			// AvatarSearchPagerModel.
			param.AddField ("page", page);
			return Get<Data.Pager<AvatarSearchModel>>(path + "/clarified_singles", param).Select(d => new AvatarSearchPagerModel(d));
		}
		/// <summary>
		/// アバターコードで検索
		/// </summary>
		public static Promise<AvatarSearchModel> CodeSearch(string code) {
			var param = new WWWForm ();
			param.AddField ("code", code);
			// Uses its own path, outside /api/avatars/search.
			return Get<AvatarSearchModel>("/api/avatars/code_search", param);
		}
	}
}

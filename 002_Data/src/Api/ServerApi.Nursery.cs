/*
 * Wraps the nursery endpoints under one base path. Each static method builds a WWWForm from a
 * model's ids or counts, calls the inherited Get, Patch or Post helper, and returns that promise.
 * Methods that return Promise<Unit> drop the response body. ForceReturn and ForceReturnExistTutor
 * use the same /force_return endpoint and differ only in whether the without_crystal flag is sent.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
	public class NurseryApi : ServerApi
	{
		static readonly string path = "/api/nursery";

		/// <summary>
		/// 一覧を取得します
		/// </summary>
		/// <returns>一覧</returns>
		public static Promise<List<NurseryFacilityStudentModel>> Index()
		{
			return Get<List<NurseryFacilityStudentModel>>(path);
		}

		/// <summary>
		/// レポートを受け取ります
		/// </summary>
		/// <returns>なし</returns>
		/// <param name="report">対象レポート</param>
		public static Promise<Unit> ReceiveReport(NurseryReportModel report)
		{
			var param = new WWWForm();
			// Only this report's single student id is added, even though the key's [] suffix marks
			// an array field, so each call receives one report.
			param.AddField("nursery_facility_student_ids[]", report.nurseryFacilityStudentId);
			return Patch(path + "/reports/receive", param).AsUnit();
		}

		public static Promise<NurseryFacilityStudentModel> Play(AvatarModel avatar)
		{
			var param = new WWWForm();
			param.AddField("avatar_id", avatar.id.Value);
			return Patch<NurseryFacilityStudentModel>(path + "/play", param);
		}

		public static Promise<NurseryFacilityStudentModel.ForceReturnSuccess> ForceReturn(NurseryFacilityStudentModel student)
		{
			var param = new WWWForm();
			param.AddField("avatar_id", student.avatarId);
			return Patch<NurseryFacilityStudentModel.ForceReturnSuccess>(path + "/force_return", param);
		}

		public static Promise<NurseryFacilityStudentModel.ForceReturnSuccess> ForceReturnExistTutor(NurseryFacilityStudentModel student, bool isAdult)
		{
			var param = new WWWForm();
			param.AddField("avatar_id", student.avatarId);

			// The flag is added when isAdult is true or when the return time has already passed.
			// For example, a returnAt earlier than GameTime.Now sends without_crystal=true even
			// when isAdult is false, while a future returnAt with isAdult false leaves it out.
			if (isAdult || student.returnAt <= GameTime.Now) param.AddField("without_crystal", "true");

			return Patch<NurseryFacilityStudentModel.ForceReturnSuccess>(path + "/force_return", param);
		}

		public static Promise<Unit> SendPraiseResults(int targetUserId, NurseryFacilityStudentModel.PraiseResult[] results)
		{
			var param = new WWWForm();
			param.AddField("target_user_id", targetUserId);
			for (var i = 0; i < results.Length; i++)
			{
				var result = results[i];
				// Fields are nested under each avatar id, so avatarId 7 produces
				// results[7][intelligence], results[7][vitality] and so on. An empty results array
				// sends only target_user_id, and two results with the same avatar id add the same
				// keys twice.
				var key = string.Format("results[{0}]", result.avatarId);
				param.AddField(key + "[intelligence]", result.intelligence);
				param.AddField(key + "[vitality]", result.vitality);
				param.AddField(key + "[charm]", result.charm);
				param.AddField(key + "[exp_point]", result.expPoint);
				param.AddField(key + "[none]", result.noneCount);
			}
			return Post(path + "/praise", param).AsUnit();
		}
	}
}

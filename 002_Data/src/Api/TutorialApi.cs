/*
 * Steps through the tutorial on the server. The calls advance the state, fetch head and spouse
 * avatar candidates, create avatars from the chosen ones, arrange a marriage, check a nickname and
 * finish. Each call sends an optional small form through an inherited ServerApi helper. Calls
 * whose response is not needed are turned into Unit with AsUnit.
 */
using UniRx;
using System;
using UniPromise;
using UnityEngine;

namespace Api
{
	public class TutorialApi : ServerApi
	{
		static string path = "/api/tutorials";
		public static Promise<Unit> NextState(){
			return Post (path + "/next_state").AsUnit ();
		}
		public static Promise<AvatarModel[]> HeadAvatarCandidates(AvatarModel.Gender gender)
		{
			WWWForm param = new WWWForm ();
			// The enum member's name is sent in lower case rather than as its integer value.
			param.AddField ("gender", gender.ToString().ToLower ());
			return Post<AvatarModel[]> (path + "/head_avatar_candidates", param);
		}
		/// <summary>
		/// The index goes out as head_avatar_num together with the user name, and the call resolves
		/// with the created avatars.
		/// </summary>
		public static Promise<AvatarModel[]> CreateAvatars(int index, string userName)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("head_avatar_num", index);
			param.AddField ("user_name", userName);
			return Post<AvatarModel[]> (path + "/create_avatars", param);
		}
		public static Promise<NpcAvatarModel[]> SpouseAvatarCandidates()
		{
			return Post<NpcAvatarModel[]> (path + "/spouse_avatar_candidates");
		}
		/// <summary>
		/// The num parameter goes out as spouse_avatar_num and the call resolves with a single
		/// avatar.
		/// </summary>
		public static Promise<AvatarModel> CreateSpouseAvatars(int num)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("spouse_avatar_num", num);
			return Post<AvatarModel> (path + "/create_spouse_avatars", param);
		}
		public static Promise<Unit> AuntMarriage(AvatarModel avatar)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("avatar_id", avatar.id.Value);
			return Post (path + "/aunt_marriage", param).AsUnit ();
		}
		/// <summary>
		/// Only success or failure of the Get matters; the response body is dropped by AsUnit.
		/// </summary>
		public static Promise<Unit> CheckNickname(string nickname)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("nickname", nickname);
			return Get (path + "/check_nickname", param).AsUnit ();
		}
		public static Promise<Unit> Done(){
			return Post (path + "/done").AsUnit ();
		}
	}
}

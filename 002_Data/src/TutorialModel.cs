/*
 * Static access to TutorialApi for the tutorial flow. Most methods return the API promise
 * unchanged, and the rank constants are fixed values for callers.
 */
using Api;
using UniPromise;
using UniRx;

public class TutorialModel
{
	public static readonly int marryRankPoint = 20;
	public static readonly int marriageNpcRankPoint = 11;

	public static Promise<Unit> NextState()
	{
		return TutorialApi.NextState();
	}
	public static Promise<AvatarModel[]> HeadAvatarCandidates(AvatarModel.Gender gender)
	{
		return TutorialApi.HeadAvatarCandidates(gender);
	}
	public static Promise<AvatarModel[]> CreateAvatars(int index, string userName)
	{
		return TutorialApi.CreateAvatars(index, userName);
	}
	public static Promise<NpcAvatarModel[]> SpouseAvatarCandidates()
	{
		// When the request resolves, every spouse candidate gets rankLevel 8 in place, so handlers
		// see candidates at that rank.
		return TutorialApi.SpouseAvatarCandidates()
			.Done(models =>
			{
				foreach (var model in models)
				{
					model.rankLevel = 8;
				}
			});
	}
	public static Promise<AvatarModel> CreateSpouseAvatars(int num)
	{
		return TutorialApi.CreateSpouseAvatars(num);
	}
	public static Promise<Unit> AuntMarriage(AvatarModel avatar)
	{
		return TutorialApi.AuntMarriage(avatar);
	}
	public static Promise<Unit> CheckNickname(string nickname)
	{
		return TutorialApi.CheckNickname(nickname);
	}

	/// <summary>
	/// Unlike the other calls, this returns no promise, so callers cannot wait for it or see
	/// whether it failed.
	/// </summary>
	public static void Done()
	{
		TutorialApi.Done();
	}
}

/*
 * Maps a user rank to a background-music path and hands that path to BgmManager to preload or
 * play. GetBGMPath looks up the rank record by level and switches on its category. A level with no
 * record gives an empty string. A category with no case logs an error and also gives an empty
 * string.
 */
using Model;
using UnityEngine;

public static class SoundUtil
{
    public static void PreloadBGMWithUserRank(int userRank)
    {
        string path = GetBGMPath(userRank);
        SingletonBehaviour<BgmManager>.Instance.PreloadBgm(path);
    }

    public static void PlayBGMWithUserRank( int userRank )
    {
        string path = GetBGMPath(userRank);

        // An empty path means the rank or its category had no track, so nothing is played.
        if (string.IsNullOrEmpty(path))
            return;

        SingletonBehaviour<BgmManager>.Instance.Play(path);
    }

    public static string GetBGMPath(int userRank)
    {
        var rank = MstRank.FindByRankLevel (userRank);
        if (rank == null)
            return string.Empty;

        string path = string.Empty;

        // Each listed category has its own track; e.g. a rank in the Middle category gives
        // Sounds/BGM/RYOUKA.
        switch(rank.Category)
        {
            case MstRank.Categories.Under:      path = "Sounds/BGM/HINKA";				break;
            case MstRank.Categories.Lower: 		path = "Sounds/BGM/SHOMIN";				break;
            case MstRank.Categories.Middle: 	path = "Sounds/BGM/RYOUKA";				break;
            case MstRank.Categories.Upper: 		path = "Sounds/BGM/FUGOU";				break;
            case MstRank.Categories.Rich: 		path = "Sounds/BGM/MEIKA";				break;
            case MstRank.Categories.Viscount:	path = "Sounds/BGM/SHISHAKU";			break;
            case MstRank.Categories.Earl: 		path = "Sounds/BGM/HAKUSHAKU";			break;
            case MstRank.Categories.Wildgraf: 	path = "Sounds/BGM/GORYOUBAHAKU";		break;
            case MstRank.Categories.Waldgraf: 	path = "Sounds/BGM/SHINRINHAKU";		break;
            case MstRank.Categories.Raugraf: 	path = "Sounds/BGM/KOUTIHAKU";			break;
            case MstRank.Categories.Landgraf: 	path = "Sounds/BGM/HOUHAKU";			break;
            case MstRank.Categories.Burggraf: 	path = "Sounds/BGM/JOUHAKU";			break;
            case MstRank.Categories.Altgraf: 	path = "Sounds/BGM/KOHAKU";				break;
            case MstRank.Categories.Reichsgraf: path = "Sounds/BGM/TEIKOKUHAKU";		break;
            case MstRank.Categories.Royal:      path = "Sounds/BGM/KOUSHAKU";           break;
            case MstRank.Categories.King:       path = "Sounds/BGM/OUKE";               break;
            default:
            {
                Debug.LogError("BGM does not found. : " + rank.Category);
                break;
            }
        }

        return path;
    }
}

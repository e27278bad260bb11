/*
 * Wraps one ranking row, and loads ranking pages or the user's own row from the ranking API for a
 * genre and category. A helper picks a medal sprite name from a rank number.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Data;

public class RankingModel
{
	public enum Genre
	{
		Global,
		Friend
	}

	public enum Category
	{
		Level,
		RankPoint, //ランクポイント
		Popularity,//人気度
	}

	public enum Situations
	{
		Upper,// 上位
		Same, // 同位
		Lower,// 下位
		None, // 該当なし
	}

	Data.Ranking data;
	public RankingModel(Data.Ranking data)
	{
		this.data = data;
	}

	public int UserId { get { return data.userId; } }
	public string Nickname { get { return data.nickname; } }
	public int Level { get { return data.level; } }
	public int MstRankId { get { return data.mstRankId; } }
	public int Popularity { get { return data.popularity; } }
	public Situations Situation { get { return data.situation; } }
	public int Number { get { return data.number; } }
	public int Index { get { return data.index; } }
	public AvatarModel HeadAvatar { get { return data.headAvatar; } }

	public static readonly string GoldMedalSprite = "RankingMedal0";
	public static readonly string SilverMedalSprite = "RankingMedal1";
	public static readonly string BronzeMedalSprite = "RankingMedal2";
	public static readonly string NormalMedalSprite = "RankingMedal3";
	public static string MedalSpriteName(int rankingNumber)
	{
		// Only ranks 1 to 3 get distinct sprites. Any other number, including 0 or a negative,
		// gets the normal medal.
		switch (rankingNumber) {
			case 1: return GoldMedalSprite;
			case 2: return SilverMedalSprite;
			case 3: return BronzeMedalSprite;
			default: return NormalMedalSprite;
		}
	}

	public static Promise<List<RankingModel>> LoadRankings(Genre genre, Category category, int page)
	{
		// The outer Select maps the promise result and the inner one maps each record, turning the
		// loaded list into models in its original order.
		return RankingApi.LoadRankings(genre, category, page).Select(l => l.Select(d => new RankingModel(d)).ToList());
	}

	public static Promise<RankingModel> LoadOwnRanking(Genre genre, Category category)
	{
		return RankingApi.LoadOwnRanking(genre, category).Select(d => new RankingModel(d));
	}
}

/*
 * Positions three sprites along a horizontal judgment bar that runs between the E icon and the A
 * icon: a candidate score range bar, a pass line and a current line. Inithialize must run first,
 * because it caches the span between the two icons and stores the university and entry models that
 * every Calc helper reads. AdjustJudgePosition turns the helper results, which are offsets from
 * the E end, into clamped local x positions for the sprites.
 */
using System;
using UnityEngine;

[Serializable]
public struct JudgeScore {
	[SerializeField] private GameObject AObject; //表示領域の最大値を示すアイコンが設置されているオブジェクト
	[SerializeField] private GameObject EObject; //表示領域の最小値を示すアイコンが設置されているオブジェクト
	[SerializeField] private UISprite passLineSprite; //合格ライン位置を示すスプライト
	[SerializeField] private UISprite currentLineSprite; //現在枠位置を示すスプライト
	[SerializeField] private UISprite candidateScoreRangeSprite; //候補得点領域バーを示すスプライト
	[SerializeField] private float minMaxRankBarRange; //最大、最小値が同じ時のバーの幅

	/// <summary>
	/// Vector from the E icon to the A icon; only x is used as the bar length. Because JudgeScore
	/// is a struct, values set by Inithialize stay only in the instance it was called on.
	/// </summary>
	Vector3 positionRange; //判定バーの左端と右端の位置

	UniversityModel university;
    UniversityEntryModel universityEntry;

    public void Inithialize(UniversityModel university, UniversityEntryModel entry)
    {
		// This is taken once here, so if the icons move later the bar length is stale until
		// Inithialize runs again.
		positionRange = (AObject.transform.localPosition - EObject.transform.localPosition);

		this.university = university;
		this.universityEntry = entry;
    }

	// ゲージを調整する
	public void AdjustJudgePosition()
	{

		// The width is computed first because it sets the clamp margins for both the range bar and
		// the current line.
		float ScoreBarWidth = this.CalcBarWidth();

		//現在の順位帯スプライト位置を調整
		Vector3 candidateScoreBarPos = candidateScoreRangeSprite.gameObject.transform.localPosition;
		// Keeps half the bar width inside each end so the whole range bar stays within the E–A
		// span.
		candidateScoreBarPos.x = Mathf.Clamp(EObject.transform.localPosition.x + this.CalcBarCenterPos(), 
			EObject.transform.localPosition.x + (ScoreBarWidth / 2), 
			AObject.transform.localPosition.x - (ScoreBarWidth / 2));
        candidateScoreRangeSprite.gameObject.transform.localPosition = candidateScoreBarPos;

		//現在の順位帯スプライト幅を調整
		candidateScoreRangeSprite.width = (int)ScoreBarWidth;

		//合格ラインスプライト位置を調整
		Vector3 passLinePos = passLineSprite.gameObject.transform.localPosition;
		// The pass line is a thin marker, so it is clamped to the bar ends with no width margin.
		passLinePos.x = Mathf.Clamp(EObject.transform.localPosition.x + this.CalcPassedLinePos(),
			EObject.transform.localPosition.x, AObject.transform.localPosition.x);
        passLineSprite.gameObject.transform.localPosition = passLinePos;

		//現在枠スプライト位置を調整
		Vector3 currentLinePos = currentLineSprite.gameObject.transform.localPosition;
		// Uses the same midpoint as the range bar and the same half-width margins, so the current
		// line sits at the range bar's centre.
		currentLinePos.x = Mathf.Clamp(EObject.transform.localPosition.x + this.CalcCurrentLinePos(), 
			EObject.transform.localPosition.x + ScoreBarWidth / 2, 
			AObject.transform.localPosition.x - ScoreBarWidth / 2);
        currentLineSprite.gameObject.transform.localPosition = currentLinePos;

    }

	//合格ライン位置スプライトの位置を計算する
	private float CalcPassedLinePos()
    {
		float position = 0;

		//判定バー領域のサイズと合格率から計算する。
		position =
			this.positionRange.x * (100 - this.university.MstUniversity.PassRate) / 100f;

		return position;
    }

	/// <summary>
	/// 判定バーの幅を計算する
	/// </summary>
	private float CalcBarWidth()
	{
		float width = 0;

		// Equal percentiles would give a zero-width bar, so the fixed minMaxRankBarRange width is
		// used instead.
		if(this.universityEntry.LatestRank.lowerPercentile == this.universityEntry.LatestRank.upperPercentile)
        {
			width = this.minMaxRankBarRange;
        }
        else
        {
			// Percentiles are multiplied directly by the bar length, so they act as fractions:
			// with a length of 400, lower 0.2 and upper 0.5, the width is 120.
			width = this.positionRange.x * (this.universityEntry.LatestRank.upperPercentile - this.universityEntry.LatestRank.lowerPercentile);
        }


		return width;
	}

	/// <summary>
	/// 判定バースプライトの中心位置を計算する
	/// </summary>
	private float CalcBarCenterPos()
	{
		float percentile = 0;
		float position = 0;

		//最小値と最大値の中心値の百分位数を求める
		percentile = ((float)this.universityEntry.LatestRank.upperPercentile + this.universityEntry.LatestRank.lowerPercentile) / 2;
		position = this.positionRange.x * percentile;

		// Keeps at least half of minMaxRankBarRange between the centre and each end.
		position = Mathf.Clamp(position, this.minMaxRankBarRange / 2, this.positionRange.x - this.minMaxRankBarRange / 2);

		return position;
	}

	/// <summary>
	/// ユーザーの現在の順位位置を指すスプライトの位置を計算する
	/// </summary>
	private float CalcCurrentLinePos()
    {
		float percentile = 0;
		float position = 0;

		//順位の百分位数をもとめる
		percentile = ((float)this.universityEntry.LatestRank.upperPercentile + this.universityEntry.LatestRank.lowerPercentile) / 2;

		//判定バーの長さから枠の位置を求める
		position = this.positionRange.x * percentile;

		return position;
	}
}

/*
 * Holds the tips list loaded from a workbook and returns a random tip, or null when the list is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 起動中に表示される「雑学」の内容を保存したコンポーネント
/// </summary>
public class TipsData : MonoBehaviour
{
	///<summary>雑学の一覧</summary>
	public List<string> tips;

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
		tips = new List<string>();
		// Reads column 0 of sheet 0 from row 1 onward, skipping rows that start with # and
		// stopping at [EOF].
		for (int row = 1, rowCount = book.GetRowCount(0); row < rowCount; row++) {
			if (book.GetString(0, row, 0).StartsWith("#")) continue; // ignore comment lines
			if (book.GetString(0, row, 0).StartsWith("[EOF]")) break; // reached EOF

			int col = 0;
			string tipsContent = book.GetString(0, row, col++);
			tips.Add(tipsContent); // Add tips content
		}
	}

	/// <summary>
	/// 雑学のリストからランダムに一つ返す
	/// </summary>
	public string GetRandom()
	{
		if (tips.Count == 0)
		{
			return null;
		}
		return tips[UnityEngine.Random.Range(0, tips.Count)];
	}
}

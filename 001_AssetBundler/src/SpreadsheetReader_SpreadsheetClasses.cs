/*
 * Serializable plain data for a parsed spreadsheet: a sheet holds rows, each row holds cells.
 */
using System;

[Serializable]
public class SpreadsheetSheet
{
	public string SheetName;

	public int FirstRowNum;
	public int LastRowNum;

	public SpreadsheetRow[] Rows;
}

[Serializable]
public class SpreadsheetRow
{
	public int FirstCellNum;
	public int LastCellNum;

	public SpreadsheetCell[] Cells;
}

[Serializable]    
public class SpreadsheetCell
{
	public enum CELLTYPE
	{
		BLANK = 0,
		STRING = 1,
		NUMERIC = 2,
		BOOLEAN = 3
	}

	/// <summary>
	/// Says which of the three value fields applies; new cells start blank.
	/// </summary>
	public CELLTYPE CellType = CELLTYPE.BLANK;

	public string StringCellValue;
	public double NumericCellValue = 0;
	public bool BooleanCellValue = false;
}

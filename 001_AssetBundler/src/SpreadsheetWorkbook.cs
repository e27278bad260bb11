using UnityEngine;
/// <summary>
/// 엑셀추출 데이터 가져오기 스크립트
/// 
/// Sheets는 엑셀에서 시트이고
/// 시트는 로우(Row)와 셀(Cell)로 구성 되어잇음
/// 로우(Row) 와 셀(Cell)은 스크립트상에서 화면 보이는 엑셀의 숫자와 반드시 일치 하지 않는다
/// 
/// Row와 Cell의 Num은 시작 Index 와 끝 Index (Index는 숫자를 0부터 센다 즉 LastRowNum = 3이라면 4줄이다)
/// Row와 Cell의 Index는 엑셀에서 해당 셀에 아무런 텍스트가 없다면
/// 해당셀은 잘려서 Row의 Cell Count는 가변적이 된다
/// </summary>
public class SpreadsheetWorkbook : MonoBehaviour {

    /// <summary>
    /// 엑셀의 시트. Json에서 변경 후 갱신 된다.
    /// </summary>
    public SpreadsheetSheet[] Sheets;
    public GameObject[] UpdateLinks;
    
    /* 값을 가져올때 Type 캐스팅 규칙
	 * 
	 * STRING: 숫자 + 문자열 조합으로 입력되거나 숫자로만 입력되더라도 엑셀에서 열정렬이 좌측정렬이라면
	 *         스트링으로 인식된다
	 * 
	 * NUMERIC: 숫자가 우측 정렬 상태로 입력되어있는경우
	 * 
	 */

    public SpreadsheetWorkbook() {
    }
    
    /// <summary>
    /// 시트의 이름을 가져옴
    /// </summary>
    public string GetSheetName(int sheet)
    {
        // An out-of-range index returns an empty string rather than throwing.
        if (0 <= sheet && sheet < Sheets.Length)
        {
            return Sheets[sheet].SheetName;
        }
        return string.Empty;
    }

    /// <summary>
    /// 시트(탭)의 줄 갯수를 가져옴
    /// 0 이면 Empty 즉, SheetName별로 틀리다
    /// </summary>
    public int GetRowCount(int sheet)
    {
        // A missing sheet also returns 0, so callers cannot tell it apart from an empty sheet.
        if (0 <= sheet && sheet < Sheets.Length)
        {
            return Sheets[sheet].LastRowNum;
        }
        return 0;
    }

    /// <summary>
    /// 시트(탭)의 줄 갯수를 가져옴
    /// </summary>
    public int GetRowCount(string sheetname)
    {
        // The first sheet whose name compares equal is used. A later sheet with the same name is
        // never counted.
        foreach(SpreadsheetSheet sheet in Sheets)
        {
            if (sheet.SheetName.CompareTo(sheetname) == 0)
            {
                return sheet.LastRowNum;
            }
        }
        return 0;
    }

    /// <summary>
    /// 아래에 있는 각종 Getter 메쏘드들은 이 함수를 통해 셀을 검색함
    /// </summary>
    SpreadsheetCell GetCell(SpreadsheetSheet s, int row, int cell)
    {
        // A row is found only when FirstRowNum <= row <= LastRowNum. Rows starts at FirstRowNum, so
        // with FirstRowNum 2, row 5 reads Rows[3]. Anything outside the range gives null, and each
        // getter turns null into its default value.
        if (s.FirstRowNum <= row && row <= s.LastRowNum)
        {
            SpreadsheetRow r = s.Rows[row - s.FirstRowNum];
            // Cells are offset the same way by FirstCellNum. Because empty cells are cut off, each
            // row has its own range, and a cell number valid in one row may be missing in another.
            if (r.FirstCellNum <= cell && cell < r.LastCellNum)
            {
                return r.Cells[cell - r.FirstCellNum];
            }
        }
        return null;
    }
    /// <summary>
    /// Convert Flags
    /// </summary>
    [System.Flags]
    public enum CONVERT {
        /// <summary>
        /// These are bit flags, so Float | Boolen applies both conversions in a single call.
        /// </summary>
        None    = 0<<0,
        Float   = 1<<0,
        Boolen  = 1<<1,
    }
    /// <summary>
    /// 셀 값을 문자형으로 가져옴
    /// 문제가 있으면 Empty String 을 돌리며
    /// 셀 Type에 따라 문자형으로 변환하여 돌려준다
    /// </summary>
    public string GetString(int sheet, int row, int cell) {
        return GetString(sheet, row, cell, CONVERT.None);
    }
    /// <summary>
    /// 셀 값을 문자형으로 가져옴
    /// 문제가 있으면 Empty String 을 돌리며
    /// 셀 Type에 따라 문자형으로 변환하여 돌려준다
    /// </summary>
    public string GetString(int sheet, int row, int cell, CONVERT cvf) {
        if (0 <= sheet && sheet < Sheets.Length)
        {
            SpreadsheetCell c = GetCell(Sheets[sheet], row, cell);
            if (c != null)
            {
                switch (c.CellType)
                {
                    case SpreadsheetCell.CELLTYPE.STRING: {
                            return c.StringCellValue;
                        }
                    case SpreadsheetCell.CELLTYPE.NUMERIC: {
                            // With Float set, the double's own ToString text is returned, so 2.5
                            // gives "2.5".
                            if ((cvf & CONVERT.Float) == CONVERT.Float)
                                return c.NumericCellValue.ToString();
                            // Floor(x + 0.5) rounds halves upward: 2.4 gives "2", 2.5 gives "3",
                            // and -2.5 gives "-2".
                            return ((int)System.Math.Floor(c.NumericCellValue + 0.5)).ToString();
                        }
                    case SpreadsheetCell.CELLTYPE.BOOLEAN: {
                            // With Boolen set, the result is "True" or "False". Without it, the
                            // result is "1" or "0", so it reads like a number.
                            if ((cvf & CONVERT.Boolen) == CONVERT.Boolen) {
                                return (c.BooleanCellValue ? "True" : "False");
                            }
                            return (c.BooleanCellValue ? "1" : "0"); 
                        }
                }
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// 셀 값을 문자형으로 가져옴
    /// 문제가 있으면 Empty String 을 돌리며
    /// 셀 Type에 따라 문자형으로 변환하여 돌려준다
    /// </summary>
    public string GetString(string sheetname, int row, int cell){
        return GetString(sheetname, row, cell, CONVERT.None);
    }
    /// <summary>
    /// 셀 값을 문자형으로 가져옴
    /// 문제가 있으면 Empty String 을 돌리며
    /// 셀 Type에 따라 문자형으로 변환하여 돌려준다
    /// </summary>
    public string GetString(string sheetname, int row, int cell, CONVERT cvf)
    {
        // The name lookup matches the first sheet with that name only.
        foreach (SpreadsheetSheet sheet in Sheets)
        {
            if (sheet.SheetName.CompareTo(sheetname) == 0)
            {
                SpreadsheetCell c = GetCell(sheet, row, cell);
                if (c != null)
                {
                    switch (c.CellType)
                    {
                        case SpreadsheetCell.CELLTYPE.STRING:
                            {
                                return c.StringCellValue;
                            }
                        case SpreadsheetCell.CELLTYPE.NUMERIC:
                            {
                                if((cvf & CONVERT.Float) == CONVERT.Float)
                                    return c.NumericCellValue.ToString();
                                return ((int)System.Math.Floor(c.NumericCellValue + 0.5)).ToString();
                            }
                        case SpreadsheetCell.CELLTYPE.BOOLEAN:
                            {
                                if ((cvf & CONVERT.Boolen) == CONVERT.Boolen)
                                {
                                    return (c.BooleanCellValue ? "True" : "False");
                                }
                                return (c.BooleanCellValue ? "1" : "0");
                            }
                    }
                }
                // The search stops at the first matching sheet even when its cell is missing, so a
                // later sheet with the same name is never tried.
                break;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 셀 값을 정수형으로 가져옴
    /// 문제가 있으면 0을 돌리며
    /// 셀 Type에 따라 정수형으로 변환하여 돌려준다
    /// </summary>
    public int GetInteger(int sheet, int row, int cell)
    {
        if (0 <= sheet && sheet < Sheets.Length)
        {
            SpreadsheetCell c = GetCell(Sheets[sheet], row, cell);
            if (c != null)
            {
                switch (c.CellType)
                {
                    case SpreadsheetCell.CELLTYPE.STRING:
                        {
                            // Text cells are parsed, not defaulted. Text that is not a whole
                            // number throws instead of returning 0.
                            return int.Parse(c.StringCellValue);
                        }
                    case SpreadsheetCell.CELLTYPE.NUMERIC:
                        {
                            // Same rounding as GetString: 2.5 gives 3 and -2.5 gives -2.
                            return (int)System.Math.Floor(c.NumericCellValue + 0.5);
                        }
                    case SpreadsheetCell.CELLTYPE.BOOLEAN:
                        {
                            return (c.BooleanCellValue ? 1 : 0); 
                        }
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// 셀 값을 정수형으로 가져옴
    /// 문제가 있으면 0을 돌리며
    /// 셀 Type에 따라 정수형으로 변환하여 돌려준다
    /// </summary>
    public int GetInteger(string sheetname, int row, int cell)
    {
        foreach (SpreadsheetSheet sheet in Sheets)
        {
            if (sheet.SheetName.CompareTo(sheetname) == 0)
            {
                SpreadsheetCell c = GetCell(sheet, row, cell);
                if (c != null)
                {
                    switch (c.CellType)
                    {
                        case SpreadsheetCell.CELLTYPE.STRING:
                            {
                                return int.Parse(c.StringCellValue);
                            }
                        case SpreadsheetCell.CELLTYPE.NUMERIC:
                            {
                                return (int)System.Math.Floor(c.NumericCellValue + 0.5);
                            }
                        case SpreadsheetCell.CELLTYPE.BOOLEAN:
                            {
                                return (c.BooleanCellValue ? 1 : 0);
                            }
                    }
                }
                break;
            }
        }
        return 0;
    }
    /// <summary>
    /// 셀 값을 실수형으로 가져옴
    /// 문제가 있으면 0.0을 돌리며
    /// 셀 Type에 따라 실수형으로 변환하여 돌려준다
    /// </summary>
    public float GetFloat(int sheet, int row, int cell)
    {
        if (0 <= sheet && sheet < Sheets.Length)
        {
            SpreadsheetCell c = GetCell(Sheets[sheet], row, cell);
            if (c != null)
            {
                switch (c.CellType)
                {
                    case SpreadsheetCell.CELLTYPE.STRING:
                        {
                            // Text is parsed as double and then narrowed to float. Unparsable text
                            // throws.
                            return (float)double.Parse(c.StringCellValue);
                        }
                    case SpreadsheetCell.CELLTYPE.NUMERIC:
                        {
                            // Narrowing to float keeps only about 7 significant digits.
                            return (float)c.NumericCellValue;
                        }
                    case SpreadsheetCell.CELLTYPE.BOOLEAN:
                        {
                            return (c.BooleanCellValue ? 1 : 0); 
                        }
                }
                  
            }
        }
        return 0.0f;
    }
    /// <summary>
    /// 셀 값을 실수형으로 가져옴
    /// 문제가 있으면 0.0을 돌리며
    /// 셀 Type에 따라 실수형으로 변환하여 돌려준다
    /// </summary>
    public float GetFloat(string sheetname, int row, int cell)
    {
        foreach (SpreadsheetSheet sheet in Sheets)
        {
            if (sheet.SheetName.CompareTo(sheetname) == 0)
            {
                SpreadsheetCell c = GetCell(sheet, row, cell);
                if (c != null)
                {
                    switch (c.CellType)
                    {
                        case SpreadsheetCell.CELLTYPE.STRING:
                            {
                                return (float)double.Parse(c.StringCellValue);
                            }
                        case SpreadsheetCell.CELLTYPE.NUMERIC:
                            {
                                return (float)c.NumericCellValue;
                            }
                        case SpreadsheetCell.CELLTYPE.BOOLEAN:
                            {
                                return (c.BooleanCellValue ? 1 : 0);
                            }
                    }
                }
                break;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// 셀 값을 부울형으로 가져옴
    /// 문제가 있으면 false를 돌리며
    /// 셀 Type에 따라 부울형으로 변환하여 돌려준다
    /// </summary>
    public bool GetBool(int sheet, int row, int cell)
    {
        if (0 <= sheet && sheet < Sheets.Length)
        {
            SpreadsheetCell c = GetCell(Sheets[sheet], row, cell);
            if (c != null)
            {
                switch (c.CellType)
                {
                    case SpreadsheetCell.CELLTYPE.STRING:
                        {
                            // bool.Parse accepts only "True" or "False", ignoring case. Text such
                            // as "1" throws.
                            return bool.Parse(c.StringCellValue);
                        }
                    case SpreadsheetCell.CELLTYPE.NUMERIC:
                        {
                            // The value is rounded before testing, so 0.4 gives false and 0.5
                            // gives true.
                            return ((int)System.Math.Floor(c.NumericCellValue + 0.5) == 0 ? false : true);
                        }
                    case SpreadsheetCell.CELLTYPE.BOOLEAN:
                        {
                            return c.BooleanCellValue;
                        }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 셀 값을 부울형으로 가져옴
    /// 문제가 있으면 false를 돌리며
    /// 셀 Type에 따라 부울형으로 변환하여 돌려준다
    /// </summary>
    public bool GetBool(string sheetname, int row, int cell)
    {
        foreach (SpreadsheetSheet sheet in Sheets)
        {
            if (sheet.SheetName.CompareTo(sheetname) == 0)
            {
                SpreadsheetCell c = GetCell(sheet, row, cell);
                if (c != null)
                {
                    switch (c.CellType)
                    {
                        case SpreadsheetCell.CELLTYPE.STRING:
                            {
                                return bool.Parse(c.StringCellValue);
                            }
                        case SpreadsheetCell.CELLTYPE.NUMERIC:
                            {
                                return ((int)System.Math.Floor(c.NumericCellValue + 0.5) == 0) ? false : true;
                            }
                        case SpreadsheetCell.CELLTYPE.BOOLEAN:
                            {
                                return c.BooleanCellValue;
                            }
                    }
                }
                break;
            }
        }
        return false;
    }
}

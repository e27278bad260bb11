/*
 * Rebuilds the tutorial scenario and the list of supplemental tutorials from a spreadsheet
 * workbook: sheet 0 holds scenario steps, sheet 1 holds supplements. Both readers start at row 2,
 * skip rows whose first cell starts with "#", and stop at a row starting with "[EOF]".
 */
using UnityEngine;
using System.Collections.Generic;
using Tutorial.Data;

public class TutorialData : MonoBehaviour
{
	public Scenario scenario;
	public List<SupplementalTutorial> supplements;

	public void UpdateSpreadsheet(SpreadsheetWorkbook book)
	{
		UpdateTutorialScenes(book);
		UpdateSupplements(book);
	}

	private void UpdateTutorialScenes(SpreadsheetWorkbook book)
	{
		scenario = new Scenario();
		for( var i=2; i < book.GetRowCount(0); i++ ){
			if( book.GetString(0, i, 0).StartsWith("#") ){
				continue;
			}
			if( book.GetString(0, i, 0).StartsWith("[EOF]") ){
				break;
			}
			var index = 0;
			// Column 0 is the scene status. The step parser reads from column 1 on, and each row's
			// step goes to the scene GetOrCreateScene returns for that status, in row order.
			var status = Tutorial.Data.Scene.ParseTutorialStates( book.GetString(0, i, index++) );
			var scene = scenario.GetOrCreateScene(status);
			
			scene.steps.Add( Tutorial.Data.Step.ParseTutorialStep(book, 0, i, index) );
		}
	}

	private void UpdateSupplements(SpreadsheetWorkbook book)
	{
		supplements = new List<SupplementalTutorial>();
		for (var i = 2; i < book.GetRowCount(1); i++) {
			if (book.GetString(1, i, 0).StartsWith("#")) {
				continue;
			}
			if (book.GetString(1, i, 0).StartsWith("[EOF]")) {
				break;
			}

			var index = 0;
			var model = new SupplementalTutorial();
			model.category = ParseSupplementCategory(book.GetString(1, i, index++));
			model.asset = book.GetString(1, i, index++);
			model.title = book.GetString(1, i, index++);
			model.sortPriority = book.GetInteger(1, i, index++);
			
			supplements.Add(model);
		}
	}

	private SupplementalTutorialModel.Categories ParseSupplementCategory(string str)
	{
		if (string.IsNullOrEmpty(str)) {
			// An empty category cell falls back to MyHouseTap; any other text must match an enum
			// member name exactly, or Enum.Parse throws.
			return SupplementalTutorialModel.Categories.MyHouseTap;
		}
		return (SupplementalTutorialModel.Categories)System.Enum.Parse(typeof(SupplementalTutorialModel.Categories), str);
	}
}

/*
 * Holds the result of one tutor lesson: the tutor, the nursery reports and whether the tutor was
 * sent free.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TutorLesson
{
	// 課外授業で派遣されたかどうか
	public bool freeFlg;
	public TutorModel tutor;
	public List<NurseryReportModel> nurseryReports;
}

/*
 * Holds a tutor's category and time window and sends creation and leaving to TutorApi. NPCAvatar
 * is worked out from the category.
 */
using System.Collections.Generic;
using UniRx;
using Api;
using UniPromise;

public class TutorModel
{
	public static bool CanCalledFreeTutor { get; set; }

	public Model.MstTutor.Categories category;
	public GameTime createdAt;
	public GameTime completeAt;

	public DummyType NPCAvatar
	{
		get
		{
			return Model.MstTutor.CategoryToNPCAvatar(category);
		}
	}
	
	public static Promise<TutorModel> Create(int hour, Model.MstTutor.Categories category)
	{
		return TutorApi.Create(hour, category);
	}
	
	/// <summary>
	/// This is an instance method but passes nothing from this tutor, so the API call does not
	/// depend on which instance calls it.
	/// </summary>
	public Promise<List<NurseryReportModel>> Leave()
	{
		return TutorApi.Leave();
	}
}

/*
 * Reads, creates and ends tutor lessons. Index also settles a tutor whose time is up before
 * handing the lesson back. Create posts the lesson length and category, and Leave patches "/leave"
 * and resolves with the resulting nursery reports.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using System.Collections.Generic;
using Model;

namespace Api
{
	public class TutorApi : ServerApi
	{
		static readonly string path = "/api/tutor";
		public static Promise<TutorLesson> Index(){
			// If the fetched tutor's completeAt is at or before GameTime.Now, the method calls
			// tutor.Leave() before resolving. It then clears the tutor and appends the reports
			// that come back to nurseryReports. Otherwise it wraps the lesson unchanged in an
			// already resolved promise, so both branches return a promise.
			return Get<TutorLesson> (path).Then((TutorLesson tutorLesson) => {
				if(tutorLesson.tutor != null && tutorLesson.tutor.completeAt <= GameTime.Now){
					return tutorLesson.tutor.Leave().Select((List<NurseryReportModel> reports) => {
						tutorLesson.tutor = null;
						tutorLesson.nurseryReports.AddRange(reports);
						return tutorLesson;
					});
				}
				return new ResolvedPromise<TutorLesson>(tutorLesson);
			});
		}
		public static Promise<TutorModel> Create(int hour, MstTutor.Categories category)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("hour", hour);
			param.AddField ("category", (int)category);
			return Post<TutorModel> (path, param);
		}
		public static Promise<List<NurseryReportModel>> Leave()
		{
			return Patch<List<NurseryReportModel>> (path + "/leave");
		}
	}
}

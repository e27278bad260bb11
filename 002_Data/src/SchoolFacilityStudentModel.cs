/*
 * Describes an avatar enrolled in a school curriculum. The static methods start attendance, with
 * or without crystals, and return the created student. The instance methods end attendance by
 * passing this student to the school API.
 */
using UniRx;
using UniPromise;
using Data;
using Model;

public class SchoolFacilityStudentModel : BaseModel
{
	public int? facilityId;
	public int avatarId;
	public string startAt;
	public string returnAt;
	public int mstSkillCurriculumId;

	public SchoolFacilityStudentModel() {}
	public Promise<Unit> Graduate() { return Api.SchoolApi.Graduate(this); }
	public Promise<Unit> ForceGraduate() { return Api.SchoolApi.ForceGraduate(this); }

	public static Promise<SchoolFacilityStudentModel> Attend(AvatarModel avatar, Model.MstSkillCurriculum skillCurriculum)
	{
		return Api.SchoolApi.Attend(avatar, skillCurriculum);
	}

	public static Promise<SchoolFacilityStudentModel> AttendWithCrystal(AvatarModel avatar, Model.MstSkillCurriculum skillCurriculum)
	{
		return Api.SchoolApi.AttendWithCrystal(avatar, skillCurriculum);
	}
}

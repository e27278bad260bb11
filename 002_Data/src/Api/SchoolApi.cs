/*
 * Client calls for the school facility: listing students, ending a student's enrolment and
 * enrolling an avatar in a skill curriculum. Every method is a stateless wrapper that puts ids
 * into a WWWForm and returns the ServerApi promise. The two graduate calls differ only in their
 * endpoint path, and so do the two attend calls.
 */
using Data;
using Model;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api
{
  public class SchoolApi : ServerApi
  {
    static readonly string basePath = "/api/school";

    public static UniPromise.Promise<SchoolFacilityStudentModel[]> Students()
    {
      // Returns the server's student array as it arrives, with no mapping.
      return ServerApi.Get<SchoolFacilityStudentModel[]>(basePath);
    }

    public static UniPromise.Promise<UniRx.Unit> Graduate(SchoolFacilityStudentModel student)
    {
      var param = new WWWForm();
      param.AddField("avatar_id", student.avatarId);

      // Only the avatar id is sent, and the reply is reduced to Unit.
      return ServerApi.Delete(ServerApi.MakePath(basePath, "graduate"), param).AsUnit();
    }

    public static UniPromise.Promise<UniRx.Unit> ForceGraduate(SchoolFacilityStudentModel student)
    {
      var param = new WWWForm();
      param.AddField("avatar_id", student.avatarId);

      // Sends the same form as Graduate, to force_graduate instead.
      return ServerApi.Delete(ServerApi.MakePath(basePath, "force_graduate"), param).AsUnit();
    }

    public static UniPromise.Promise<SchoolFacilityStudentModel> Attend(AvatarModel avatar, Model.MstSkillCurriculum skillCurriculum)
    {
      var param = new WWWForm();
      // The id object is converted with ToString() rather than added as a number.
      param.AddField("avatar_id", avatar.id.ToString());
      param.AddField("mst_skill_curriculum_id", skillCurriculum.Id);

      return ServerApi.Post<SchoolFacilityStudentModel>(ServerApi.MakePath(basePath, "attend"), param);
    }

    public static UniPromise.Promise<SchoolFacilityStudentModel> AttendWithCrystal(AvatarModel avatar, Model.MstSkillCurriculum skillCurriculum)
    {
      var param = new WWWForm();
      param.AddField("avatar_id", avatar.id.ToString());
      param.AddField("mst_skill_curriculum_id", skillCurriculum.Id);

      // Sends the same fields as Attend; only the path differs, force_attend.
      return ServerApi.Post<SchoolFacilityStudentModel>(ServerApi.MakePath(basePath, "force_attend"), param);
    }
  }
}

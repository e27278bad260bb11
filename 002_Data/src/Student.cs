/*
 * Tracks one avatar enrolled at the school. A countdown from the model's start time to its return
 * time graduates the avatar through the model, or ForceGraduate graduates it at once for a crystal
 * charge. Graduation sets Graduated and calls onReturnHome. After that, Update watches the avatar
 * until it reaches the school's notice area or strays from the return path, then adds the
 * curriculum's skill points, shows a message and calls onNotice. BeforeDestroy reports any gain
 * still pending.
 */
using UnityEngine;
using ZaldeTia;


public class Student : FieldObject
{
    /// <summary>
    /// This is the distance, in school-local units, from the first segment of the return path at
    /// which the skill notice fires even outside the notice area.
    /// </summary>
    public const float distEpsilon = 60.0f;
    /// <summary>
    /// A new student starts at Invalid, the default value. NoticeSkillPoint passes through LevelUp
    /// or ExpUp and ends at Noticed, which turns WillNotice off for good.
    /// </summary>
    private enum NoticeStatus : int
    {
        Invalid = 0,   /// 無効な状態
        LevelUp = 1,   /// スキルのレベルが上がることを通知する
        ExpUp   = 2,   /// スキルのexpがあがることを通知する
        Noticed = 3,   /// すでに通知した
    }
    private SchoolFacilityStudentModel studentModel;
    private AvatarControl avatarControl;
    /// <summary>
    /// This keeps the countdown's completion from graduating the avatar a second time after a
    /// forced graduation.
    /// </summary>
    private bool forceGraduate;

    public System.Action<AvatarControl> onReturnHome;
    public System.Action<AvatarControl> onNotice; // 元い場所に戻った (!WillNotice になった) ときに呼び出される

    private bool graduated;
    public bool Graduated
    {
        get { return graduated; }
    }

    private NoticeStatus noticeStatus;

    /// 通知すべきことがある状態かどうか
    public bool WillNotice
    {
        get {
            return Graduated && (noticeStatus != NoticeStatus.Noticed); // まだ終了していないかもしれないから、Graduatedと通知の有無で判断する
        }
    }

    private RemainingCounter counter;
    public RemainingCounter Counter
    {
        get
        {
            return counter;
        }
    }

    public AvatarControl AvatarControl
    {
        get
        {
            return avatarControl;
        }
    }

    public void Initialize(AvatarControl control, SchoolFacilityStudentModel model)
    {
        studentModel = model;
        avatarControl = control;
        SetRemainingTimer();
    }

    private void SetRemainingTimer()
    {
        ClearRemainingTimer();
        counter = new RemainingCounter();
        // The model stores both times as strings, so they are parsed before the counter gets them.
        var startAt = GameTime.Parse(studentModel.startAt);
        var returnAt = GameTime.Parse(studentModel.returnAt);
        counter.Initialize(startAt, returnAt);
        counter.OnCompleted = () =>
        {
            if (!forceGraduate)
            {
                Graduate();
            }
        };

        RemainingTimeExecuter.StartTimer(counter);
    }

    public void ClearRemainingTimer()
    {
        if (counter == null)
        {
            return;
        }

        RemainingTimeExecuter.StopTimer(counter);
        counter = null;
    }

    private void Graduate()
    {
        studentModel.Graduate().Done(_ =>
        {
            GraduateSuccess();
        });
    }

    public void ForceGraduate(int needCrystal, System.Action<int, Vector3> applyMethod)
    {
        // The flag is set and the timer stopped before the request starts, so the normal Graduate
        // path cannot also run.
        forceGraduate = true;
        ClearRemainingTimer();

        studentModel.ForceGraduate().Done(_ =>
        {
            if (applyMethod != null)
            {
                applyMethod(needCrystal, Vector3.zero);
            }
            GraduateSuccess();
        });
    }

    private void GraduateSuccess()
    {
        graduated = true;
        if (onReturnHome != null)
        {
            onReturnHome(avatarControl);
        }
    }

    private NoticeStatus AddSkillPoint()
    {
        var status = NoticeStatus.Invalid;
        var avatar = avatarControl.ModelData;
        // The level check runs before SkillPointAddition, so it compares against the points held
        // before this gain.
        var curriculum = Model.MstSkillCurriculum.FindByID(studentModel.mstSkillCurriculumId);
        int gainedPoint = Skill.GainedSkillPoint(curriculum.GainedSkillPoint, avatar.ability.intelligence);
        if (SkillLvUpCheck(avatar, studentModel, gainedPoint))
        {
            status = NoticeStatus.LevelUp;
        }
        else
        {
            status = NoticeStatus.ExpUp;
        }
        avatar.skill.SkillPointAddition(curriculum.SkillType, gainedPoint);

        return status;
    }

    private void Update()
    {
        // Runs every frame, but does nothing until the avatar has graduated and its gain has not
        // been reported yet.
        if (!WillNotice)
        {
            return;
        }
        var school = SingletonBehaviour<FacilityManager>.Instance.School;
        if (school.InsideNoticeArea(avatarControl.transform.position))
        {
            NoticeSkillPoint();
            if (onNotice != null)
            {
                onNotice(avatarControl);
            }
        }
        else
        {
            Path2D path = school.ReturnLocalPath;
            // The path needs more than two points. Distance is measured in the school's local
            // space to the nearest point on the segment from path[0] to path[1].
            if (path != null && path.Count > 2)
            {
                Vector2 localSpace = school.transform.InverseTransformPoint(avatarControl.Position);
                Vector2 np = Geometry.GetNearestPoint(new Segment2D(path[0], path[1]), localSpace);

                if ((np - localSpace).magnitude >= distEpsilon)
                {
                    NoticeSkillPoint();
                    if (onNotice != null)
                    {
                        onNotice(avatarControl);
                    }
                }
            }
        }
    }

    public void BeforeDestroy()
    {
        // A pending gain is applied and announced here, so destroying the student before Update
        // fires still adds the skill points.
        ClearRemainingTimer();
        if (WillNotice)
        {
            NoticeSkillPoint();
        }
    }

    private bool SkillLvUpCheck(AvatarModel avatar, SchoolFacilityStudentModel student, int gainPoint)
    {
        var curriculum = Model.MstSkillCurriculum.FindByID(student.mstSkillCurriculumId);
        Skill.Type type = curriculum.SkillType;
        int currentLevel = avatar.skill.GetSkillLevelInType(type);
        int currentPoint = avatar.skill.GetSkillPointInType(type);
        // For example, with 80 points held, 30 gained and 100 required for the next level, the
        // total is 110 and the check returns true.
        int totalPoint = gainPoint + currentPoint;
        int requiredPoint = Model.MstSkillPoint.NextLevelRequiredExpPoint(curriculum.SkillType, currentLevel);
        return totalPoint >= requiredPoint;
    }

    private void NoticeSkillPoint()
    {
        noticeStatus = AddSkillPoint();
        var curriculum = Model.MstSkillCurriculum.FindByID(studentModel.mstSkillCurriculumId);
        var avatar = avatarControl.ModelData;
        string name = avatar.name;
        string skillName = AvatarDecorator.SkillText(curriculum.SkillType);
        // A level-up posts an avatar-category message and updates the skill record. A plain point
        // gain shows a field message only when no layout edit target is set.
        if (noticeStatus == NoticeStatus.LevelUp)
        {
            string msg = Localization.Format("SimpleMessage.SkillUp", name, skillName);
            SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, msg, SimpleMessage.Pattern.Default);
            avatar.UpdateSkillRecord();
        }
        else if (IngameController.Layout.EditTarget == null)
        {
            NoticeFieldMessage(Localization.Format("School.NoticeMessage.SkillPoint", skillName));
        }
        noticeStatus = NoticeStatus.Noticed;
    }

    public override void NoticeFieldMessage(string msg)
    {
        // The message appears at GroundPoint with the silent sound type.
        SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(msg, GroundPoint, SeType.Silence);
    }
}

/*
 * Client-side model of one business request: it holds the fields the server sends and derives from
 * them a progress state and an avatar suitability score. Dispatching, completion, state and
 * assignability all come from comparing endAt with GameTime.Now, using the remaining-time
 * thresholds in Game.Evt.business.setting. GetAvatarReasonable scores an avatar against the master
 * conditions for this request's star level. Assign, OBAssign, Unassign and Finish call the
 * own-request API when the owning BusinessModel has this request's userId, and the friend-request
 * API otherwise. They change local state, including the BusinessModel's selection and lists, only
 * in the success handler.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;


public class BusinessRequestModel : BaseModel
{
    private const float CoefficientPlayer = 0.5f;
    private const float CoefficientMax = 100f;
    private const int ReasonableMax = 100;
    private const int ReasonableMin = 1;
    private const int DemeritMin = 0;
    /// <summary>
    /// Each missing skill level costs this many suitability points.
    /// </summary>
    private const int CoefficientMinusSkill = 20;
    /// <summary>
    /// Cost per year outside an age limit; at most AgeDivMax years are counted, so one age
    /// condition costs at most 100.
    /// </summary>
    private const int CoefficientMinusAge = 20;
    /// <summary>
    /// Flat cost for a gender mismatch, as CoefficientMinusMarry is for a marriage mismatch.
    /// </summary>
    private const int CoefficientMinusGender = 80;
    private const int CoefficientMinusMarry = 80;
    private const int AgeDivMax = 5;
    /// <summary>
    /// Added to a lower-limit value, it turns the exclusive limit "below value" into the largest
    /// passing value, value - 1.
    /// </summary>
    private const int lowerValue = -1;

    /// <summary>
    /// Completed and Unknown come from endAt alone; the other values are picked by currentState
    /// from the remaining time.
    /// </summary>
    public enum State
    {
        Swift,
        Fine,
        Normal,
        Trouble,
        DeathMarch,
        Completed,
        Unknown
    }

    public int userId;
    public string userName;
    /// <summary>
    /// Only master conditions with this star count for the request.
    /// </summary>
    public int star;
    /// <summary>
    /// IsEnable turns true once this time has passed; Ready sets it to the current time.
    /// </summary>
    public GameTime enableAt;
    public AvatarModel avatar;
    /// <summary>
    /// Set true by OBAssign and false by Assign and Unassign.
    /// </summary>
    public bool obFlg;
    public int helperCount;
    public int mstBusinessRequestId;
    /// <summary>
    /// Null while nothing is dispatched; once set, it is compared with GameTime.Now to decide
    /// completion and state.
    /// </summary>
    public GameTime? endAt;
    /// <summary>
    /// Copied from BusinessModel.SelectingRequestDisplayNumber when an avatar is assigned.
    /// </summary>
    public int displayNumber;
    public GameTime? redrawAt;
    public int businessId;

    /// <summary>
    /// Looked up by mstBusinessRequestId on every access, not cached.
    /// </summary>
    public EvtBusiness.EvtBusinessRequest EvtBusinessRequest { get { return EvtBusiness.EvtBusinessRequest.FindById(mstBusinessRequestId); } }
    public List<EvtBusiness.EvtBusinessRequest.Condition> Conditions
    {
        get
        {
            // FindAll returns a new list, so the sort below does not reorder the master data;
            // sorting by requirement puts conditions with the same requirement next to each other.
            var conditions = EvtBusinessRequest.conditions.FindAll(b => b.star == star);
            conditions.Sort((a, b) => a.requirement.CompareTo(b.requirement));
            return conditions;

        }
    }

    public AvatarModel Avatar
    {
        get
        {
            // An assigned avatar wins; without one, a request that is not dispatching reports null
            // and a dispatching one falls back to DummyAvatarModelFactory.Butler().
            if (avatar != null) { return avatar; }
            if (!IsDispatching) { return null; }
            return DummyAvatarModelFactory.Butler();
        }
        set { avatar = value; }
    }

    public State currentState
    {
        get
        {
            // Completion is checked first, so by the time the thresholds are tested endAt is not
            // yet past and remain is zero or more.
            if (IsCompleted) { return State.Completed; }

            var now = GameTime.Now;
            if (!IsDispatching)
            {
                return State.Unknown;
            }

            var remain = endAt.Value - now;
            var setting = Game.Evt.business.setting.secondByState;
            // Thresholds are in seconds and tried in order; the first one the remaining time is
            // below wins. If swift were 60 and fine 300, 200 seconds left would give Fine; time at
            // or beyond the trouble threshold gives DeathMarch.
            if (remain.TotalSeconds < setting.swift) { return State.Swift; }
            if (remain.TotalSeconds < setting.fine) { return State.Fine; }
            if (remain.TotalSeconds < setting.normal) { return State.Normal; }
            if (remain.TotalSeconds < setting.trouble) { return State.Trouble; }
            return State.DeathMarch;
        }
    }

    /// <summary>
    /// A request keeps counting as dispatching after it completes, because endAt stays set.
    /// </summary>
    public bool IsDispatching { get { return endAt != null; } }

    public bool IsCompleted { get { return IsDispatching && endAt.Value < GameTime.Now; } }

    /// <summary>
    /// Only a dispatching, unfinished request whose remaining time is at or above the swift
    /// threshold can take an avatar.
    /// </summary>
    public bool IsAssignable { get { return !IsCompleted && currentState != State.Swift && currentState != State.Unknown; } }

    /// <summary>
    /// Strict comparison: an enableAt equal to the current time is not yet enabled.
    /// </summary>
    public bool IsEnable { get { return enableAt < GameTime.Now; } }

    /// <summary>
    /// Scores how well the avatar fits this request. Each ability condition (Vitality,
    /// Intelligence, Charm, Personality) gives a score from 0 to 100, and these scores are
    /// averaged. Skill, age, gender and marriage conditions add demerit, which is taken off that
    /// average, or off 100 when there is no ability condition. A result at or below zero is
    /// returned as 1. Example: ability scores 100 and 60 average to 80, and one skill level short
    /// costs 20, so the result is 60.
    /// </summary>
    public int GetAvatarReasonable(AvatarModel avatar)
    {
        int reasonable = 0;
        // Running sum and count of ability scores used for the average.
        float greenTotalPoint = 0;
        float greenCount = 0;
        int demerit = 0;

        // Score recorded for the first counted condition of each ability, so a later condition on
        // the same ability is judged against it.
        float greenVitality = 0;
        float greenIntelligence = 0;
        float greenCharm = 0;
        float greenPersonality = 0;

        // Demerit of the first Age condition; -1 means no Age condition has been seen yet.
        int sameAgePoint = -1;

        foreach (var condition in Conditions)
        {
            float point = 0;
            switch (condition.requirement)
            {
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Vitality:
                    // An upper condition passes at or above value and a lower one strictly below
                    // value; passing scores the full 100.
                    if ((condition.IsUpper && avatar.ability.vitality >= condition.value)
                        || (!condition.IsUpper && avatar.ability.vitality < condition.value))
                    {
                        point = CoefficientMax;
                    }
                    else
                    {
                        if (!condition.IsUpper)
                        {
                            // Lower limit missed: the score is (value - 1) / ability as a
                            // percentage, rounded down; value 50 with vitality 80 gives floor(49 /
                            // 80 * 100) = 61.
                            point = (float)Math.Floor((float)(condition.value + lowerValue) / (float)avatar.ability.vitality * CoefficientMax);
                        }
                        else
                        {
                            // Upper limit missed: the score is ability / value as a percentage,
                            // rounded down; vitality 30 against value 50 gives 60.
                            point = (float)Math.Floor((float)avatar.ability.vitality / (float)condition.value * CoefficientMax);
                        }
                    }
                    if (point <= 0)
                    {
                        point = 0;
                    }

                    // A repeated Vitality condition: if the recorded score is the full 100, those
                    // 100 points are taken back out of the total and this score is added in their
                    // place; if the recorded score is partial, this condition adds nothing.
                    if (greenVitality > 0)
                    {
                        if (greenVitality == CoefficientMax)
                        {
                            greenTotalPoint -= greenVitality;
                        }
                        else
                        {
                            point = 0;
                        }
                    }

                    greenTotalPoint += point;

                    // A condition adds to the count and records its score only while no positive
                    // score is recorded; a first score of 0 leaves the slot open, so the next
                    // Vitality condition counts as a new one.
                    if (greenVitality <= 0)
                    {
                        greenCount++;
                        greenVitality = point;
                    }

                    break;
                // Same scoring and repeat handling as Vitality, using intelligence and
                // greenIntelligence.
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Intelligence:
                    if ((condition.IsUpper && avatar.ability.intelligence >= condition.value)
                        || (!condition.IsUpper && avatar.ability.intelligence < condition.value))
                    {
                        point = CoefficientMax;
                    }
                    else
                    {
                        if (!condition.IsUpper)
                        {
                            point = (float)Math.Floor((float)(condition.value + lowerValue) / (float)avatar.ability.intelligence * CoefficientMax);
                        }
                        else
                        {
                            point = (float)Math.Floor((float)avatar.ability.intelligence / (float)condition.value * CoefficientMax);
                        }
                    }
                    if (point <= 0)
                    {
                        point = 0;
                    }

                    if (greenIntelligence > 0)
                    {
                        if (greenIntelligence == CoefficientMax)
                        {
                            greenTotalPoint -= greenIntelligence;
                        }
                        else
                        {
                            point = 0;
                        }
                    }

                    greenTotalPoint += point;

                    if (greenIntelligence <= 0)
                    {
                        greenCount++;
                        greenIntelligence = point;
                    }

                    break;
                // Same scoring and repeat handling as Vitality, using charm and greenCharm.
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Charm:
                    if ((condition.IsUpper && avatar.ability.charm >= condition.value)
                        || (!condition.IsUpper && avatar.ability.charm < condition.value))
                    {
                        point = CoefficientMax;
                    }
                    else
                    {
                        if (!condition.IsUpper)
                        {
                            point = (float)Math.Floor((float)(condition.value + lowerValue) / (float)avatar.ability.charm * CoefficientMax);
                        }
                        else
                        {
                            point = (float)Math.Floor((float)avatar.ability.charm / (float)condition.value * CoefficientMax);
                        }
                    }
                    if (point <= 0)
                    {
                        point = 0;
                    }

                    if (greenCharm > 0)
                    {
                        if (greenCharm == CoefficientMax)
                        {
                            greenTotalPoint -= greenCharm;
                        }
                        else
                        {
                            point = 0;
                        }
                    }

                    greenTotalPoint += point;
                    if (greenCharm <= 0)
                    {
                        greenCount++;
                        greenCharm = point;
                    }

                    break;
                // Same scoring and repeat handling as Vitality, using personality and
                // greenPersonality.
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Personality:
                    if ((condition.IsUpper && avatar.ability.personality >= condition.value)
                        || (!condition.IsUpper && avatar.ability.personality < condition.value))
                    {
                        point = CoefficientMax;
                    }
                    else
                    {
                        if (!condition.IsUpper)
                        {
                            point = (float)Math.Floor((float)(condition.value + lowerValue) / (float)avatar.ability.personality * CoefficientMax);
                        }
                        else
                        {
                            point = (float)Math.Floor((float)avatar.ability.personality / (float)condition.value * CoefficientMax);
                        }
                    }
                    if (point <= 0)
                    {
                        point = 0;
                    }
                    if (greenPersonality > 0)
                    {
                        if (greenPersonality == CoefficientMax)
                        {
                            greenTotalPoint -= greenPersonality;
                        }
                        else
                        {
                            point = 0;
                        }
                    }

                    greenTotalPoint += point;

                    if (greenPersonality <= 0)
                    {
                        greenCount++;
                        greenPersonality = point;
                    }

                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Farming:
                    // Every skill condition is a minimum level and adds 20 demerit per level
                    // short; value 3 against level 1 adds 40. The skill cases below follow the
                    // same rule.
                    if (avatar.skill.FarmingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.FarmingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Fishing:
                    if (avatar.skill.FishingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.FishingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Hunting:
                    if (avatar.skill.HuntingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.HuntingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Mining:
                    if (avatar.skill.MiningLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.MiningLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Smithing:
                    if (avatar.skill.SmithingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.SmithingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Cooking:
                    if (avatar.skill.CookingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.CookingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Tailoring:
                    if (avatar.skill.TailoringLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.TailoringLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Talking:
                    if (avatar.skill.TalkingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.TalkingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Voyaging:
                    if (avatar.skill.VoyagingLevel >= condition.value)
                    {
                        demerit += 0;
                    }
                    else
                    {
                        int gap = condition.value - avatar.skill.VoyagingLevel;
                        demerit += CoefficientMinusSkill * gap;
                    }
                    break;

                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Age:
                    int requestAge = 0;
                    // Same pass test as the abilities; a pass adds no demerit.
                    if ((condition.IsUpper && avatar.Age >= condition.value)
                        || (!condition.IsUpper && avatar.Age < condition.value))
                    {
                        requestAge = 0;
                    }
                    else
                    {
                        int age;
                        if (!condition.IsUpper)
                        {
                            // Years above the largest passing age, value - 1; value 30 with age 33
                            // gives 4, which costs 80.
                            age = avatar.Age - (condition.value + lowerValue);
                        }
                        else
                        {
                            // Years short of the minimum; value 20 with age 17 gives 3, which
                            // costs 60.
                            age = condition.value - avatar.Age;
                        }

                        if (age > AgeDivMax)
                        {
                            age = AgeDivMax;
                        }

                        requestAge = CoefficientMinusAge * age;
                    }

                    // Once the first Age condition has cost something, later Age conditions add
                    // nothing; if the first cost 0, later ones still count in full.
                    if (sameAgePoint >= 0 && sameAgePoint > 0)
                    {
                        requestAge = 0;
                    }
                    demerit += requestAge;

                    if (sameAgePoint < 0)
                    {
                        sameAgePoint = requestAge;
                    }
                    break;

                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Gender:
                    // Condition value 0 maps to gender 0 and any other value to gender 1; a
                    // mismatch costs 80.
                    AvatarModel.Gender gender = (AvatarModel.Gender)(condition.value == 0 ? 0 : 1);
                    demerit += !avatar.gender.Equals(gender) ? CoefficientMinusGender : 0;
                    break;
                case EvtBusiness.EvtBusinessRequest.Condition.Requirement.Marry:
                    // Any positive value asks for a married avatar and any other value for an
                    // unmarried one; a mismatch costs 80.
                    bool marry = condition.value > 0 ? true : false;
                    demerit += avatar.IsMarried != marry ? CoefficientMinusMarry : 0;
                    break;
            }
        }

        // Ability scores are averaged and rounded down; with no ability condition the base is the
        // full 100.
        if (greenCount > 0)
        {
            greenTotalPoint = greenTotalPoint / greenCount;
            reasonable = (int)Math.Floor(greenTotalPoint);
        }
        else
        {
            reasonable = ReasonableMax;
        }

        reasonable -= demerit;
        // Demerit can push the result to zero or below; it is then raised to ReasonableMin.
        if (reasonable <= 0)
        {
            return ReasonableMin;
        }
        return reasonable;
    }

    /// <summary>
    /// Dispatches the given avatar and updates local state only after the server call succeeds.
    /// displayNumber is read from the business's current selection before that selection is set
    /// back to 0. The friend path also stores the helper record returned by the server, and AsUnit
    /// then drops that response from the returned promise.
    /// </summary>
    public Promise<Unit> Assign(BusinessModel businessModel, AvatarModel avatar)
    {
        if (businessModel.userId == userId)
        {
            return Api.BusinessMyRequestApi.Assign(this, businessModel, avatar)
                .Done(_ =>
                {
                    Avatar = avatar;
                    obFlg = false;
                    displayNumber = businessModel.SelectingRequestDisplayNumber;
                    businessModel.ResetBusinessRequest(this);
                    businessModel.SelectingRequestDisplayNumber = 0;
                });
        }
        else
        {
            return Api.BusinessFriendRequestApi.Assign(this, businessModel, avatar)
                .Done(friendAssigned =>
                {
                    Avatar = avatar;
                    obFlg = false;
                    displayNumber = businessModel.SelectingRequestDisplayNumber;
                    businessModel.ResetBusinessRequest(this);
                    businessModel.ResetMyHelper(this, friendAssigned.myHelper);
                    businessModel.SelectingRequestDisplayNumber = 0;
                }).AsUnit();
        }
    }

    /// <summary>
    /// Holds the myHelper value that the friend-path success handlers read and pass to
    /// ResetMyHelper.
    /// </summary>
    public struct FriendAssigned
    {
        public BusinessRequestHelperModel myHelper;
    }

    /// <summary>
    /// Like Assign, but the avatar comes from the server response: its avatar on the own path,
    /// myHelper.Avatar on the friend path. obFlg is set true.
    /// </summary>
    public Promise<Unit> OBAssign(BusinessModel businessModel)
    {
        if (businessModel.userId == userId)
        {
            return Api.BusinessMyRequestApi.OBAssign(this, businessModel)
                .Done(obAssigned =>
                {
                    Avatar = obAssigned.avatar;
                    obFlg = true;
                    displayNumber = businessModel.SelectingRequestDisplayNumber;
                    businessModel.ResetBusinessRequest(this);
                    businessModel.SelectingRequestDisplayNumber = 0;
                }).AsUnit();
        }
        else
        {
            return Api.BusinessFriendRequestApi.OBAssign(this, businessModel)
                .Done(friendAssigned =>
                {
                    Avatar = friendAssigned.myHelper.Avatar;
                    obFlg = true;
                    displayNumber = businessModel.SelectingRequestDisplayNumber;
                    businessModel.ResetBusinessRequest(this);
                    businessModel.ResetMyHelper(this, friendAssigned.myHelper);
                    businessModel.SelectingRequestDisplayNumber = 0;
                }).AsUnit();
        }
    }

    /// <summary>
    /// Response of the own-request OBAssign call; its avatar becomes this request's Avatar.
    /// </summary>
    public struct OBAssigned
    {
        public AvatarModel avatar;
    }

    /// <summary>
    /// After a successful call, clears the avatar and obFlg and leaves displayNumber as it is. The
    /// own path refreshes this request through ResetBusinessRequest. The friend path drops this
    /// request from the business's friend requests, removes helper entries whose
    /// friendBusinessRequestId equals this request's id, and then calls AddEmptyFriendRequests.
    /// </summary>
    public Promise<Unit> Unassign(BusinessModel businessModel)
    {
        if (businessModel.userId == userId)
        {
            return Api.BusinessMyRequestApi.Unassign(this, businessModel)
                .Done(_ =>
                {
                    Avatar = null;
                    obFlg = false;
                    businessModel.ResetBusinessRequest(this);
                    businessModel.SelectingRequestDisplayNumber = 0;
                });
        }
        else
        {
            return Api.BusinessFriendRequestApi.Unassign(this, businessModel)
                .Done(_ =>
                {
                    Avatar = null;
                    obFlg = false;

                    businessModel.RemoveAllExistsFriendBusinessRequests(this);
                    businessModel.myHelpers.RemoveAll(h => h.friendBusinessRequestId == id);
                    businessModel.AddEmptyFriendRequests();

                    businessModel.SelectingRequestDisplayNumber = 0;
                });
        }

        
    }

    /// <summary>
    /// Sets enableAt locally before the server call is made and without waiting for its result.
    /// Always uses the own-request API, and onSuccess, if given, runs only after the call succeeds.
    /// </summary>
    public void Ready(Action onSuccess = null)
    {
        enableAt = GameTime.Now;
        Api.BusinessMyRequestApi.Ready(this)
            .Done(_ =>
            {
                if (onSuccess != null)
                {
                    onSuccess.Invoke();
                }
            });
    }

    /// <summary>
    /// On success, sets endAt to now, so the request counts as completed from then on. It then
    /// recomputes the business's endAt from LastRequestEndAt after this request's endAt has
    /// changed. onSuccess may be null; onConflict is passed straight to the promise's Conflict
    /// handler.
    /// </summary>
    public void Finish(BusinessModel businessModel, Action onSuccess, Action<string> onConflict)
    {
        if (businessModel.userId == userId)
        {
            Api.BusinessMyRequestApi.Finish(this, businessModel)
                .Done(_ =>
                {
                    endAt = GameTime.Now;
                    businessModel.endAt = businessModel.LastRequestEndAt;

                    if (onSuccess != null) { onSuccess(); }
                })
                .Conflict(onConflict);
        }
        else
        {
            Api.BusinessFriendRequestApi.Finish(this, businessModel)
                .Done(_ =>
                {
                    endAt = GameTime.Now;
                    businessModel.endAt = businessModel.LastRequestEndAt;

                    if (onSuccess != null) { onSuccess(); }
                 })
                .Conflict(onConflict);
        }
    }

    /// <summary>
    /// Always uses the own-request API and changes no local state; the promise's result is handed
    /// to onSuccess.
    /// </summary>
    public void Destroy(Action<BusinessRequestModel> onSuccess, Action<string> onConflict)
    {
        Api.BusinessMyRequestApi.Destroy(this)
            .Done(onSuccess)
            .Conflict(onConflict);
    }

    /// <summary>
    /// Response of the Helpers calls: the request as the server returns it, with its helper list.
    /// </summary>
    public struct RequestHelpers
    {
        public BusinessRequestModel businessRequest;
        public List<BusinessRequestHelperModel> businessRequestHelpers;
    }

    /// <summary>
    /// Picks the API by comparing the passed model's userId with this request's, but queries for
    /// this request either way. onSuccess receives the request and helpers from the response, not
    /// the passed model.
    /// </summary>
    public void Helpers(BusinessRequestModel businessRequestModel, Action<BusinessRequestModel, List<BusinessRequestHelperModel>> onSuccess)
    {
        if (businessRequestModel.userId == userId)
        {
            Api.BusinessMyRequestApi.Helpers(this)
            .Done(h =>
            {
                onSuccess(h.businessRequest, h.businessRequestHelpers);
            });
        }
        else
        {
            Api.BusinessFriendRequestApi.Helpers(this)
            .Done(h =>
            {
                onSuccess(h.businessRequest, h.businessRequestHelpers);
            });
        }

    }
}

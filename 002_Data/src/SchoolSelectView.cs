/*
 * Drives the per-avatar school screen. It shows one avatar from a browsable list and lets the
 * player pick one of nine skill schools to preview cost, duration and expected level gain. For an
 * avatar already at school, it shows the remaining time with an option to finish early using
 * crystals. Initialize must come before Start, which builds the first view through
 * ChangeSelectAvatar; the prev/next buttons re-enter that same path. The chosen skill type, the
 * previewed curriculum and the list index are shared between steps as fields, and going to school,
 * forcing graduation and returning are handed to callbacks set by the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SchoolSelectView : BaseUI
{
        [SerializeField]
        private GameObject nguiAvatarPosition;

        [SerializeField]
        private UIAvatarNameView nameView;

        [SerializeField]
        private GameObject sliderPos;

        [SerializeField]
        private Prefab avatarWorkEfficiencySliderPrefab;
        /// <summary>
        /// Created on first use in UpdateAvatarView and then reused, being rebound to each newly
        /// generated avatar control.
        /// </summary>
        private AvatarWorkEfficiencySlider avatarWorkEfficiencySlider;

        [SerializeField]
        private GameObject SchoolSelected;

        [SerializeField]
        private GameObject SchoolUnSelected;

        [SerializeField]
        private UILabel skillName;

        [SerializeField]
        private SkillStars skillStars;

        [SerializeField]
        private UILabel schoolName;

        [SerializeField]
        private UILabel money;

        [SerializeField]
        private UILabel remaintTime;

        [SerializeField]
        private UIButton goSchoolButton;

        [SerializeField]
        List<SchoolButtonContents> buttonContents = new List<SchoolButtonContents>();

        [SerializeField]
        private SchoolSkillBar schoolSkillBar;

        [SerializeField]
        private GameObject priceList;

        [SerializeField]
        private GameObject remainTimeObject;

        [SerializeField]
        private GameObject noticeReturnObject;

        [SerializeField]
        private Prefab uiAvatarSkillsPrefab;
        [SerializeField]
        private GameObject uiAvatarSkillsPos;

        /// <summary>
        /// Indexed by skill type and passed to the star widgets. It is rebuilt from the whole
        /// avatar collection on every avatar change.
        /// </summary>
        private FamilySkillCalculator familySkill;
        private SchoolFacility facility;
        private AvatarModel avatar;
        private List<AvatarModel> avatars;
        /// <summary>
        /// Position of avatar in avatars, or -1 when FindIndex finds no avatar with the same id.
        /// </summary>
        private int listIndex;
        /// <summary>
        /// Skill of the school last chosen through OnSchoolButton; OnGoSchool sends this value.
        /// </summary>
        private Skill.Type skillType;
        /// <summary>
        /// Holds two meanings over time. After UpdateAvatarModel or UpdateAvatarView it is the
        /// facility's curriculum for the avatar. After a school is previewed it is that school's
        /// next-level curriculum, or null when there is none.
        /// </summary>
        private Model.MstSkillCurriculum selectedMstSkillCurriculum;

        /// <summary>
        /// Callbacks supplied by the owning list view; each is invoked only when set.
        /// </summary>
        public System.Action<SchoolWindow, AvatarModel, Skill.Type> onGoSchool;
        public System.Action<Student, int, System.Action<int, Vector3>> onForceGraduate;
        public System.Action onReturnSelectUI;

        public AvatarModel Avatar
        {
                get
                {
                        return avatar;
                }
        }

        /// <summary>
        /// Must be called before Start runs, because Start reads facility, avatar and avatars
        /// through ChangeSelectAvatar.
        /// </summary>
        public void Initialize(SchoolFacility facility, AvatarModel model, List<AvatarModel> models)
        {
                this.facility = facility;
                UpdateAvatarModel(model, models);
        }

        private void Start()
        {
                ChangeSelectAvatar();
        }

        /// <summary>
        /// Sets the current avatar and re-derives its list position, the family skill data and the
        /// facility curriculum. ChangeSelectAvatar passes the same list back, so only the avatar
        /// changes.
        /// </summary>
        private void UpdateAvatarModel(AvatarModel model, List<AvatarModel> models)
        {
                avatar = model;
                avatars = models;
                listIndex = avatars.FindIndex(m => m.id == model.id);
                familySkill = new FamilySkillCalculator(AvatarManager.Instance.Collection);
                selectedMstSkillCurriculum = facility.GetMstSkillCurriculum(avatar);
        }

        /// <summary>
        /// Opens the detail panel for the pressed school. The matching branch stores the skill type
        /// and passes that skill's current level and point value. A type outside these nine
        /// branches leaves the view unchanged.
        /// </summary>
        private void OnSchoolButton(SchoolButtonContents school)
        {
                SchoolUnSelected.SetActive(false);
                SchoolSelected.SetActive(true);

                if (school.skillType == Skill.Type.Farming)
                {
                        skillType = Skill.Type.Farming;
                        UpdateSchoolDetailContents(school, avatar.skill.FarmingLevel, avatar.skill.farmingPoint);
                }
                else if (school.skillType == Skill.Type.Fishing)
                {
                        skillType = Skill.Type.Fishing;
                        UpdateSchoolDetailContents(school, avatar.skill.FishingLevel, avatar.skill.fishingPoint);
                }
                else if (school.skillType == Skill.Type.Hunting)
                {
                        skillType = Skill.Type.Hunting;
                        UpdateSchoolDetailContents(school, avatar.skill.HuntingLevel, avatar.skill.huntingPoint);
                }
                else if (school.skillType == Skill.Type.Mining)
                {
                        skillType = Skill.Type.Mining;
                        UpdateSchoolDetailContents(school, avatar.skill.MiningLevel, avatar.skill.miningPoint);
                }
                else if (school.skillType == Skill.Type.Smithing)
                {
                        skillType = Skill.Type.Smithing;
                        UpdateSchoolDetailContents(school, avatar.skill.SmithingLevel, avatar.skill.smithingPoint);
                }
                else if (school.skillType == Skill.Type.Cooking)
                {
                        skillType = Skill.Type.Cooking;
                        UpdateSchoolDetailContents(school, avatar.skill.CookingLevel, avatar.skill.cookingPoint);
                }
                else if (school.skillType == Skill.Type.Tailoring)
                {
                        skillType = Skill.Type.Tailoring;
                        UpdateSchoolDetailContents(school, avatar.skill.TailoringLevel, avatar.skill.tailoringPoint);
                }
                else if (school.skillType == Skill.Type.Talking)
                {
                        skillType = Skill.Type.Talking;
                        UpdateSchoolDetailContents(school, avatar.skill.TalkingLevel, avatar.skill.talkingPoint);
                }
                else if (school.skillType == Skill.Type.Voyaging)
                {
                        skillType = Skill.Type.Voyaging;
                        UpdateSchoolDetailContents(school, avatar.skill.VoyagingLevel, avatar.skill.voyagingPoint);
                }
        }

        public void OnBack()
        {
                if (navigation != null)
                {
                        navigation.Back();
                }
        }

        /// <summary>
        /// Closes through the base first, then raises onReturnSelectUI, which SchoolView uses to
        /// rebuild its rows.
        /// </summary>
        public override void Close(bool animation)
        {
                base.Close(animation);
                if (onReturnSelectUI != null)
                {
                        onReturnSelectUI.Invoke();
                }
        }

        /// <summary>
        /// Disables the go button before raising onGoSchool, so repeated taps can't send the
        /// request twice; UnlockButton enables it again. The window is passed only when the
        /// navigation's base UI is a SchoolWindow, otherwise null.
        /// </summary>
        public void OnGoSchool()
        {
                if (onGoSchool != null)
                {
                        goSchoolButton.isEnabled = false;
                        SchoolWindow window = null;
                        if (navigation.BaseUI is SchoolWindow)
                        {
                                window = navigation.BaseUI as SchoolWindow;
                        }

                        onGoSchool(window, avatar, skillType);
                }
        }

        private void UpdateAvatarView()
        {
                // Re-read from the facility because an OnSchoolButton call just before this
                // replaced it with a next-level curriculum. DisableSchoolButtons below needs the
                // facility's curriculum to pick the highlighted button.
                selectedMstSkillCurriculum = facility.GetMstSkillCurriculum(avatar);

                Util.DeleteAllChildren(nguiAvatarPosition.transform);
                var control = AvatarManager.Avatars.GenerateNGUIControl(avatar, this.nguiAvatarPosition);
                nameView.Initialize(avatar);

                // An avatar with a control in the facility is treated as attending: the buttons
                // are locked and the progress panel is shown. Otherwise the school picker opens
                // with no school chosen.
                if (facility.AvatarControls.Exists(c => c.ModelData == avatar))
                {
                        SchoolUnSelected.SetActive(false);
                        SchoolSelected.SetActive(true);
                        UpdateAttendProgress();
                        control.ChangeAnimation(AnimationRequest.Avatar.Walk("GoSchool"));
                }
                else
                {
                        SchoolUnSelected.SetActive(true);
                        SchoolSelected.SetActive(false);
                        AnselectButtonDetailView();
                        ResetSchoolButton();
                }

                if (avatarWorkEfficiencySlider == null)
                {
                        avatarWorkEfficiencySlider = avatarWorkEfficiencySliderPrefab.InstantiateTo<AvatarWorkEfficiencySlider>(sliderPos.transform);
                }
                avatarWorkEfficiencySlider.SetNGUIAvatar(control);
                avatarWorkEfficiencySlider.SetWorkEfficiency(avatar.ability.WorkEfficiency);
        }

        /// <summary>
        /// In the attending case this runs after OnSchoolButton and overrides its panels: the price
        /// list is hidden again, and either the remaining time or the return notice is shown.
        /// </summary>
        private void UpdateAttendProgress()
        {
                DisableSchoolButtons();
                priceList.SetActive(false);

                var control = facility.AvatarControls.Find(c => c.ModelData == avatar);
                var student = control == null ? null : control.GetComponent<Student>();
                // The timer appears only for a Student that has not graduated. A graduated
                // student, or a control without a Student component, shows the return notice
                // instead.
                if (student != null && (student.Graduated == false))
                {
                        remainTimeObject.SetActive(true);
                        remainTimeObject.GetComponent<RemainingTime>().Initialize(student.Counter, Localization.Get("SchoolSelectView.RemainingTime.Comment"), Localization.Get("SchoolSelectView.RemainingTime.OK"), Localization.Get("SchoolSelectView.RemainingTime.Cancel"));
                        // Replaces any earlier handler on each call. When crystals are spent, the
                        // request goes to onForceGraduate and then the navigation's base UI is
                        // closed.
                        remainTimeObject.GetComponent<RemainingTime>().OnCrystalUsed = (needCrystal, applyMethod) =>
                        {
                                if (onForceGraduate != null)
                        {
                            onForceGraduate(student, needCrystal, applyMethod);
                        }

                        navigation.BaseUI.Close();
                    };
                        noticeReturnObject.SetActive(false);
                }
                else
                {
                        remainTimeObject.SetActive(false);
                        noticeReturnObject.SetActive(true);
                }
        }

        /// <summary>
        /// Locks every school button and lights only the one whose skill type equals
        /// selectedMstSkillCurriculum.SkillType, so that field has to be set beforehand.
        /// </summary>
        private void DisableSchoolButtons()
        {
                foreach (var school in buttonContents)
                {
                        school.button.isEnabled = false;
                        if (selectedMstSkillCurriculum.SkillType == school.skillType)
                        {
                                school.disableSprite.SetActive(false);
                                school.activeSprite.SetActive(true);
                        }
                        else
                        {
                                school.disableSprite.SetActive(true);
                                school.activeSprite.SetActive(false);
                        }
                }
        }

        private void ResetSchoolButton()
        {
                foreach (var school in buttonContents)
                {
                        school.button.isEnabled = true;
                        school.disableSprite.SetActive(true);
                        school.activeSprite.SetActive(false);
                }
        }

        private void AnselectButtonDetailView()
        {
                Util.DeleteAllChildren(uiAvatarSkillsPos.transform);
                var uiAvatarSkills = Util.InstantiateTo<UIAvatarSkills>(uiAvatarSkillsPos, uiAvatarSkillsPrefab);
                uiAvatarSkills.ReceiveSettings(AvatarManager.Instance.Collection, avatar);
                uiAvatarSkills.SetView(false, false);
        }

        /// <summary>
        /// Fills the detail panel for one school. skillType must already hold the school's type, as
        /// OnSchoolButton sets it, because the expected-level computation reads that field rather
        /// than school.skillType.
        /// </summary>
        private void UpdateSchoolDetailContents(SchoolButtonContents school, int skillLevel, int skillPoint)
        {
                skillName.text = AvatarDecorator.SkillText(school.skillType);
                skillStars.ReceiveSettings(familySkill[school.skillType], false, skillLevel, false);
                schoolName.text = school.label.text;

                // The curriculum above skillLevel. When it is null, the panel shows "---" and the
                // go button is turned off.
                Model.MstSkillCurriculum mstSkillCurriculum = Model.MstSkillCurriculum.FindByNextLevelCurriculum(school.skillType, skillLevel);

                priceList.SetActive(true);
                remainTimeObject.SetActive(false);
                noticeReturnObject.SetActive(false);

                if (mstSkillCurriculum != null)
                {
                        goSchoolButton.enabled = true;
                        remaintTime.text = GameTimeHelper.GetTimeText(mstSkillCurriculum.RequiredDuration, false);
                        money.text = mstSkillCurriculum.RequiredMoney.ToString();

                        // Expected level is the current points in the skill plus the curriculum's
                        // gain adjusted by intelligence, converted back to a level. The stars then
                        // fade between the current level and that level.
                        var skillPointInType = avatar.skill.GetSkillPointInType(skillType);
                        var gainedSkillPoint = Skill.GainedSkillPoint(mstSkillCurriculum.GainedSkillPoint, avatar.ability.intelligence);
                        var level = Model.MstSkillPoint.LevelForPoint(skillType, skillPointInType + gainedSkillPoint);
                        skillStars.StartFadeLoop(skillLevel, level, familySkill[school.skillType]);
                }
                else
                {
                        goSchoolButton.enabled = false;
                        remaintTime.text = money.text = "---";
                }

                schoolSkillBar.UpdateView(school.skillType, mstSkillCurriculum, avatar);
                selectedMstSkillCurriculum = mstSkillCurriculum;
        }

        /// <summary>
        /// Re-enables the go button after OnGoSchool locked it, and does nothing if the button
        /// reference is unset.
        /// </summary>
        public void UnlockButton()
        {
                if (goSchoolButton != null)
                {
                        goSchoolButton.isEnabled = true;
                }
        }

        /// <summary>
        /// Steps back with wraparound: with 3 avatars, index 0 becomes 2. From -1 (avatar not in
        /// the list) it goes to -2 and then wraps to the last entry.
        /// </summary>
        public void OnPrevAvatar()
        {
                listIndex--;
                if (listIndex < 0)
                {
                        listIndex = avatars.Count - 1;
                }
                ChangeSelectAvatar();
        }

        /// <summary>
        /// Steps forward with wraparound: with 3 avatars, index 2 becomes 0, and -1 becomes 0.
        /// </summary>
        public void OnNextAvatar()
        {
                listIndex++;
                if (listIndex >= avatars.Count)
                {
                        listIndex = 0;
                }
                ChangeSelectAvatar();
        }

        /// <summary>
        /// Order matters here. For an attending avatar, OnSchoolButton first fills the detail panel
        /// for the attended school. UpdateAvatarView then rebuilds the avatar, resets the
        /// curriculum and overlays the attendance state. A negative listIndex keeps the current
        /// avatar.
        /// </summary>
        private void ChangeSelectAvatar()
        {
                UpdateAvatarModel(listIndex < 0 ? avatar : avatars[listIndex], avatars);
                if (facility.AvatarControls.Exists(c => c.ModelData == avatar))
                {
                        OnSchoolButton(FindSchoolButtonContentsByType(selectedMstSkillCurriculum.SkillType));
                }
                UpdateAvatarView();
        }

        /// <summary>
        /// Each button handler below looks up the row for its skill and opens it through
        /// OnSchoolButton.
        /// </summary>
        public void OnFarmingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Farming));
        }

        public void OnFishingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Fishing));
        }

        public void OnHuntingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Hunting));
        }

        public void OnMiningButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Mining));
        }

        public void OnSmithingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Smithing));
        }

        public void OnCookingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Cooking));
        }

        public void OnTailoringButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Tailoring));
        }

        public void OnTalkingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Talking));
        }

        public void OnVoyagingButton()
        {
                OnSchoolButton(FindSchoolButtonContentsByType(Skill.Type.Voyaging));
        }

        /// <summary>
        /// Returns the first configured row whose skill type matches, or null when buttonContents
        /// has none.
        /// </summary>
        public SchoolButtonContents FindSchoolButtonContentsByType(Skill.Type type)
        {
                return buttonContents.Find(b => b.skillType == type);
        }
}

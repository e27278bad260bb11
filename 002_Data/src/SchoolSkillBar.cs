/*
 * Draws the experience bar for one skill school. It shows the current points and the points after
 * the previewed curriculum as fractions of the maximum level's requirement, places level markers
 * along the bar, and loops a star animation for a level the curriculum would reach. UpdateView is
 * the only entry point, and it resets every star first so repeated calls don't leave earlier
 * animations running.
 */
using System;
using UnityEngine;

public class SchoolSkillBar : MonoBehaviour
{
        [SerializeField]
        private UISlider expSlider;

        [SerializeField]
        private UISlider afterExpSlider;

        [SerializeField]
        private GameObject expMax;

        [SerializeField]
        private GameObject level1SliderScale;

        [SerializeField]
        private GameObject level2SliderScale;

        [SerializeField]
        private GameObject level3SliderScale;

        [SerializeField]
        private Animator level1Animator;

        [SerializeField]
        private Animator level2Animator;

        [SerializeField]
        private Animator level3Animator;

        public void UpdateView(Skill.Type skillType, Model.MstSkillCurriculum mstSkillCurriculum, AvatarModel avatar)
        {
                ResetStarSprites();

                if (mstSkillCurriculum != null)
                {
                        // Both sliders use the maximum level's required points as the full bar.
                        // Example: max 300, current 120 and gain 60 give 0.4 and 0.6.
                        int max = Model.MstSkillPoint.FindMaximumLevel(skillType).RequiredPoint;
                        int getPoint = avatar.skill.GetSkillPointInType(skillType);
                        int afterGetPoint = Skill.GainedSkillPoint(mstSkillCurriculum.GainedSkillPoint, avatar.ability.intelligence);
                        expSlider.value = (float)getPoint / (float)max;
                        afterExpSlider.value = (float)(getPoint + afterGetPoint) / (float)max;

                        var afterlevel = Model.MstSkillPoint.LevelForPoint(skillType, getPoint + afterGetPoint);
                        // A star is animated only when the gain lands above the curriculum's own
                        // level, and only the star of the level reached.
                        if (mstSkillCurriculum.SkillLevel < afterlevel)
                        {
                                FadeLoopStar(afterlevel);
                        }

                        expMax.SetActive(false);
                }
                else
                {
                        // With no curriculum, the sliders keep their previous values and the max
                        // badge appears.
                        expMax.SetActive(true);
                }

                UpdateSkillPointSliderScale(skillType);
        }

        /// <summary>
        /// Places each level marker at a fraction of the level-3 marker's current x, equal to that
        /// level's required points over the maximum. Example: level-3 x 400, max 300 and level 1
        /// needing 100 give x ≈ 133.3. A level-3 entry holding the maximum keeps x at 400, so that
        /// marker acts as the bar's end.
        /// </summary>
        private void UpdateSkillPointSliderScale(Skill.Type type)
        {
                var maxSkillPoint = Model.MstSkillPoint.FindMaximumLevel(type);
                foreach (var p in Model.MstSkillPoint.FindBySkillType(type)) {
                        float x = level3SliderScale.transform.localPosition.x * p.RequiredPoint / maxSkillPoint.RequiredPoint;
                        if (p.Level == 1) {
                                level1SliderScale.transform.localPosition = new Vector3(x, level1SliderScale.transform.localPosition.y, 0);
                        } else if (p.Level == 2) {
                                level2SliderScale.transform.localPosition = new Vector3(x, level2SliderScale.transform.localPosition.y, 0);
                        } else if (p.Level == 3) {
                                level3SliderScale.transform.localPosition = new Vector3(x, level3SliderScale.transform.localPosition.y, 0);
                        }
                }
        }

        /// <summary>
        /// Enables the Animator of star 1, 2 or 3; any other level does nothing.
        /// </summary>
        private void FadeLoopStar(int level)
        {
                if (level == 1)
                {
                        level1Animator.enabled = true;
                }
                else if (level == 2)
                {
                        level2Animator.enabled = true;
                }
                else if (level == 3)
                {
                        level3Animator.enabled = true;
                }
        }

        /// <summary>
        /// Turning each star's object off and on resets its Animator. The Animator is then disabled
        /// and the sprite alpha set back to 1, so a star stopped mid-fade shows fully.
        /// </summary>
        private void ResetStarSprites()
        {
                level1Animator.gameObject.SetActive(false);
                level1Animator.gameObject.SetActive(true);
                level1Animator.enabled = false;
                level1Animator.GetComponent<UISprite>().alpha = 1.0f;

                level2Animator.gameObject.SetActive(false);
                level2Animator.gameObject.SetActive(true);
                level2Animator.enabled = false;
                level2Animator.GetComponent<UISprite>().alpha = 1.0f;

                level3Animator.gameObject.SetActive(false);
                level3Animator.gameObject.SetActive(true);
                level3Animator.enabled = false;
                level3Animator.GetComponent<UISprite>().alpha = 1.0f;
        }
}

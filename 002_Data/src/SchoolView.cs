/*
 * Lists the avatars that can use the school and opens the per-avatar select view when one is
 * picked. Opening first reloads proposals, then runs the avatar event check, and only then builds
 * the rows, so each row can receive the proposals addressed to it. The select view gets the same
 * filtered list for browsing. Its go-to-school and force-graduate requests are relayed outward
 * through this view's own callbacks, and closing it rebuilds the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SchoolView : BaseUI
{

        [SerializeField]
        private GameObject loadingIcon;

        [SerializeField]
        private GameObject schoolItemPrefab;

        [SerializeField]
        private UIGrid grid;

        [SerializeField]
        private UIScrollView scrollView;

        private SchoolSelectView selectView;
        private List<SchoolAvatarItem> avatarItem = new List<SchoolAvatarItem>();
        private SchoolFacility facility;
        private AvatarCollection avatars;
        private List<ProposalModel> received;
        private AvatarCollection schoolAvatars;

        public System.Action<SchoolWindow, AvatarModel, Skill.Type> onGoSchool;
        public System.Action<Student, int, System.Action<int, Vector3>> onForceGraduate;

        public void Initialize(SchoolFacility facility)
        {
                this.facility = facility;
        }

        public override void Open(bool animation)
        {
                base.Open(animation);
                DialogRefresh(() =>
                {
                        OpenProccess();
                });
        }

        private void OpenProccess()
        {
                AvatarEventChecker.Instance.CheckAllEvent(false, true, () =>
                {
                        UpdateView();
                });
        }

        private void DialogRefresh(Action onSuccess = null)
        {
                avatars = AvatarManager.Instance.Collection;
                AvatarEventChecker.Instance.ReloadProposal(c =>
                {
                        // Skips the result if this view was destroyed before the reload finished,
                        // since a destroyed Unity object compares equal to null.
                        if (this != null)
                        {
                                received = c.Received;
                                if (onSuccess != null)
                                {
                                        onSuccess.Invoke();
                                }
                        }
                });
        }

        private void UpdateView()
        {
                Util.DeleteAllChildren(grid.transform);
                ContentsSet();
        }

        private void ContentsSet()
        {
                // Keeps avatars already in the facility plus those allowed and available to go,
                // then sorts them by birthday and applies HeadToFirst.
                schoolAvatars = avatars.FindAll(m => facility.AvatarControls.Exists(c => c.Id == m.id) || (m.CanGotoSchool && m.IsAvailable));
                schoolAvatars.SortBirthday();
                schoolAvatars.HeadToFirst();

                foreach (var avatar in schoolAvatars)
                {
                        var item = Util.InstantiateTo<SchoolAvatarItem>(grid.gameObject, schoolItemPrefab);
                        // Each row gets only the proposals targeting its avatar, so received must
                        // already be loaded by DialogRefresh.
                        var myReceived = received.FindAll(p => p.toAvatarId == avatar.id);
                        item.Initialize(avatar, myReceived);
                        item.onSelect = OnSelect;

                        avatarItem.Add(item);
                }

                // Repositions the grid immediately and returns the scroll view to its start.
                grid.repositionNow = true;
                grid.Reposition();
                scrollView.ResetPosition();
        }

        public SchoolSelectView SelectView
        {
                get
                {
                        return selectView;
                }
        }

        /// <summary>
        /// While selectView holds a view, further selections are ignored, so taps can't stack a
        /// second select view.
        /// </summary>
        private void OnSelect(AvatarModel avatar)
        {
                if (selectView != null)
                {
                        return;
                }

                selectView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SchoolSelectView>("SchoolSelectView");
                // Passes schoolAvatars so prev/next in the select view cycles through the same
                // filtered, sorted list shown here.
                selectView.Initialize(facility, avatar, schoolAvatars);
                selectView.onGoSchool = OnGoSchool;
                selectView.onForceGraduate = OnForceGraduate;
                selectView.onReturnSelectUI = OnReturnSelectUI;

                navigation.BaseUI.AddChild(selectView);
                navigation.PushUI(selectView);
        }

        private void OnGoSchool(SchoolWindow window, AvatarModel avatar, Skill.Type skillType)
        {
                if (onGoSchool != null)
                {
                        onGoSchool(window, avatar, skillType);
                }
        }

        private void OnForceGraduate(Student student, int needCrystal, Action<int, Vector3> applyMethod)
        {
                if (onForceGraduate != null)
                {
                        onForceGraduate(student, needCrystal, applyMethod);
                }
        }

        /// <summary>
        /// Rebuilds the rows when the select view closes, reusing the avatars and proposals loaded
        /// on open.
        /// </summary>
        private void OnReturnSelectUI()
        {
                UpdateView();
        }
}

/*
 * Shows a university student's progress: a carousel of the avatars studying at the farm's
 * university, plus the selected student's university name, detail and remaining time, with
 * crystal-based early graduation. Initialize finds the starting student by avatar id and
 * subscribes OnComplete, which closes the screen when study completes. OnDestroy removes that
 * handler. Switching avatars changes currentUniversityStudent and redraws through UpdateView.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class UniversityStudentView : BaseUI
{
	[SerializeField] private Prefab avatarTurnViewPrefab;
	[SerializeField] private Transform avatarTurnViewPosition;
	[SerializeField] private UILabel universityNameLabel;
	[SerializeField] private UniversityDetail universityDetail;
	[SerializeField] private RemainingTime remainTime;

	private UniversityAvatarTurnView avatarTurnView;
	private List<UniversityStudent> universityStudents;
	private UniversityStudent currentUniversityStudent;

	public void Initialize(AvatarModel avatar)
	{
		universityStudents = FarmRoot.FixedObjects.GetUniversity().Students;
		AvatarCollection collection = new AvatarCollection();
		foreach (UniversityStudent i in universityStudents)
			collection.Add(i.Avatar);
		collection.SortBirthday();
		collection.HeadToFirst();

		avatarTurnView = avatarTurnViewPrefab.InstantiateTo<UniversityAvatarTurnView>(avatarTurnViewPosition);
		avatarTurnView.Initialize(avatar, collection);
		avatarTurnView.OnChangeAvatar = delegate(int index, AvatarModel selectAvatar) {
			// List.Find returns null when no student has the selected avatar's id.
			currentUniversityStudent = universityStudents.Find((UniversityStudent us) => us.Avatar.id == selectAvatar.id);
			UpdateView();
		};
		avatarTurnView.onDetailButton = delegate (AvatarModel a)
		{
			AvatarWidgetView w = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>().Initialize(a);
			navigation.BaseUI.AddChild(w);
			navigation.PushUI(w);
		};

		currentUniversityStudent = universityStudents.Find((UniversityStudent us) => us.Avatar.id == avatar.id);
		currentUniversityStudent.OnCompleteCallBack += OnComplete;

		UpdateView();
	}

	private void OnComplete(UniversityStudent student)
    {
        // Unity's overloaded equality is false after destruction, so a late callback does not
        // touch navigation.
        if (this != null)
        {
			navigation.BaseUI.Close();
		}
    }

    private void OnDestroy()
	{
		currentUniversityStudent.OnCompleteCallBack -= OnComplete;
	}

	private void UpdateView()
	{
		universityNameLabel.text = currentUniversityStudent.University.MstUniversity.FullName;
		universityDetail.UpdateDetail(currentUniversityStudent.University.MstUniversity, currentUniversityStudent.Avatar);

		// Re-initialized on every view update so the timer follows the selected student's counter.
		remainTime.Initialize(currentUniversityStudent.Counter, Localization.Get("UniversityStudentView.ConfirmForceGraduate.Message"), Localization.Get("UniversityStudentView.ConfirmForceGraduate.OK"), Localization.Get("UniversityStudentView.ConfirmForceGraduate.Cancel"));
		remainTime.OnCrystalUsed =
			(int needCrystal, Action<int, Vector3> applyMethod) =>
			{
				currentUniversityStudent.University.GraduateWithCrystal(currentUniversityStudent.Avatar).
					Done((UniversityDegreeModel degree) =>
					{
						// applyMethod may be null, and crystals are applied only after graduation
						// succeeds.
						if (applyMethod != null)
						{
							applyMethod(needCrystal, Vector3.zero);
						}
					}).
					Conflict((string message) =>
					{
						var window = ConfirmWindow.GenerateOK(message);
						// Closing the conflict message also closes the crystal window.
						window.onOK = delegate(ConfirmWindow _)
						{
							remainTime.CloseDiamondWindow();
						};
					}
				);
				// The screen closes right after the request is sent, without waiting for its
				// result.
				navigation.BaseUI.Close();
			};
	}

	public void OnBackButton()
	{
		if (navigation != null)
			navigation.Back();
	}
}

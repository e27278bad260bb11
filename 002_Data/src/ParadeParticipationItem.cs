/*
 * One row for a parade the user can join or has joined: it shows the noble name, the elapsed and
 * average times, the owner's icon, name and rank, and a participate button. UpdateView is public
 * so the list can redraw rows from their participation models after returning from another screen.
 */
using System;
using UnityEngine;

public class ParadeParticipationItem : MonoBehaviour
{
	[SerializeField]
	private UILabel nobleNameLabel;
	[SerializeField]
	private UILabel elapsedTimeLabel;
	[SerializeField]
	private UILabel averageTimeLabel;
	[SerializeField]
	private AvatarIconView iconView;
	[SerializeField]
	private UILabel userNameLabel;
	[SerializeField]
	private UILabel userRankLabel;
	[SerializeField]
	private ParadeParticipateButton participateButton;

	private ParadeParticipationSummaryModel participation;
	private Action<ParadeParticipationSummaryModel> onClick;

	public void Initialize (ParadeParticipationSummaryModel participation, Action<ParadeParticipationSummaryModel> onClick)
	{
		this.participation = participation;
		this.onClick = onClick;
		UpdateView ();
	}

	public void UpdateView ()
	{
		var noble = ParadeNobleModel.ToAvatarModel (participation.Parade.NobleType);
		nobleNameLabel.text = noble.name;
		// Times are cut to whole seconds before they are formatted as hours and minutes.
		elapsedTimeLabel.text = GameTimeHelper.GetHourMiniteText ((int)participation.Parade.ElapsedTime.TotalSeconds);
		// With no recorded runs there is no average, so a dash is shown instead.
		if (participation.Parade.Summary.TotalCount == 0) {
			averageTimeLabel.text = "-";
		}
		else {
			averageTimeLabel.text = GameTimeHelper.GetHourMiniteText ((int)participation.Parade.Summary.AverageTime.TotalSeconds);
		}
		iconView.Model = participation.Parade.User.HeadAvatar;
		userNameLabel.text = UserDecorator.FamilyName (participation.Parade.User);
		userRankLabel.text = MstRankDecorator.RankText (participation.Parade.User.MstRank, false);
		// The button takes an action with no parameters, so it is wrapped to report this row's
		// participation.
		participateButton.Initialize (participation, () => {
			onClick (participation);
		});
	}
}

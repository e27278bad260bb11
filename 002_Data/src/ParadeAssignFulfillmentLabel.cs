/*
 * Shows exactly one of three views for a member's score under the comparer's current sort. Charm
 * keys show the charm label, the Recommend sub key shows a face icon and recommend grade, and
 * other sub keys show a face icon, sub-key label and aptitude mark. Grades come from the
 * comparer's cached fulfillment, so the comparer must already hold the key being shown.
 */
using UnityEngine;

public class ParadeAssignFulfillmentLabel : MonoBehaviour
{
	[SerializeField] AvatarAbilityLabel charmLabel = null;
	[SerializeField] GameObject recommendView = null;
	[SerializeField] GameObject fulfillmentView = null;
	[SerializeField] ParadeFaceIcon recommendFaceIcon = null;
	[SerializeField] UILabel recommendLabel = null;
	[SerializeField] ParadeFaceIcon fulfillmentFaceIcon = null;
	[SerializeField] UILabel subKeyLabel = null;
	[SerializeField] UILabel fulfillmentLabel = null;

	/// <summary>
	/// Each branch activates one view and hides the other two, so a reused label never keeps a view
	/// from an earlier key.
	/// </summary>
	public void Initialize(ParadeMemberModel member, AvatarModel avatar, ParadeMemberComparer comparer)
	{
		if (comparer.IsCharmKey) {
			charmLabel.gameObject.SetActive (true);
			recommendView.SetActive (false);
			fulfillmentView.SetActive (false);
			charmLabel.InitializeAsCharm ();
			charmLabel.SetAvatar (avatar);
		}
		else if (comparer.IsRecommendSubKey) {
			charmLabel.gameObject.SetActive (false);
			recommendView.SetActive (true);
			fulfillmentView.SetActive (false);
			recommendFaceIcon.Initialize (ParadeComparerDecorator.NobleType (comparer));
			var grade = EvtParadeReception.GetRecomendAptitudeGrade (comparer.GetFulfillment(member));
			recommendLabel.text = EvtParadeReceptionDecorator.RecommendLabel (grade);
		}
		else {
			charmLabel.gameObject.SetActive (false);
			recommendView.SetActive (false);
			fulfillmentView.SetActive (true);
			fulfillmentFaceIcon.Initialize (ParadeComparerDecorator.NobleType (comparer));
			subKeyLabel.text = ParadeComparerDecorator.SubKey (comparer);
			var grade = EvtParadeReception.GetAptitudeGrade (comparer.GetFulfillment(member));
			fulfillmentLabel.text = EvtParadeReceptionDecorator.AptitudeMark (grade);
		}
	}
}

/*
 * Fills a crew summary panel from the trade ship's avatar containers: member count, captain
 * personality, average costume rarity, and summed abilities and skill levels. Apply first resets
 * every label, then writes the values through ApplySums. When every avatar is clarified, a
 * repeating timer makes ApplySums switch the three ability labels between raw sums and decorated
 * text every three seconds. The timer's subscription is kept in disposer so the next Apply can
 * stop it.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

public class TradeShipContainerStatusView : MonoBehaviour
{
	[SerializeField]
	private UILabel avatarCountLabel;

	[SerializeField]
	private UILabel dressCodeLabel;

	[SerializeField]
	private UILabel captainCharacterLabel;

	[SerializeField]
	private UILabel vitalityLabel;

	[SerializeField]
	private UILabel intelligenceLabel;

	[SerializeField]
	private UILabel charmLabel;

	[SerializeField]
	private UILabel fishingLabel;

	[SerializeField]
	private UILabel huntingLabel;

	[SerializeField]
	private UILabel talkingLabel;

	[SerializeField]
	private UILabel voyagingLabel;

	/// <summary>
	/// Holds the alternation timer started by the last Apply; it is disposed before the next timer
	/// is set up, so only one timer writes the labels.
	/// </summary>
	private CompositeDisposable disposer;

	public void Apply(List<TradeShipAvatarContainerModel> avatarContainers)
	{
		ResetLabels();
		avatarCountLabel.color = Color.white;
		avatarCountLabel.text = TradeDecorator.AvatarContainerCount(avatarContainers);
		TradeShipAvatarContainerModel tradeShipAvatarContainerModel = avatarContainers.Find((TradeShipAvatarContainerModel a) => a.IsCaptain);
		captainCharacterLabel.text = ((tradeShipAvatarContainerModel == null) ? "-" : AvatarDecorator.PersonalityText(tradeShipAvatarContainerModel.Avatar));
		int averageRarity = 0;
		// Average throws on an empty sequence, so an empty crew keeps averageRarity at 0. The int
		// cast truncates: rarities 3, 4 and 4 average 3.67 and display as 3.
		if (avatarContainers.Count > 0)
		{
			averageRarity = (int)avatarContainers.Select((TradeShipAvatarContainerModel c) => c.Avatar.costume.Mst.Rarity).Average();
		}
		dressCodeLabel.text = Localization.Format("TradeShip.ContainerView.Status.DressCodeAverage", averageRarity);
		ApplySums(avatarContainers, false);
		if (disposer != null)
		{
			disposer.Dispose();
		}
		// TrueForAll returns true for an empty list, so an empty crew also starts the timer, and
		// ApplySums keeps writing "-".
		bool allClarified = avatarContainers.TrueForAll((TradeShipAvatarContainerModel ac) => ac.Avatar.IsClarified);
		if (allClarified)
		{
			disposer = new CompositeDisposable();
			// Interval first fires after three seconds with 0, then 1, 2 and so on. Even ticks
			// show raw sums and odd ticks show decorated text, so the display starts decorated and
			// then alternates every three seconds. Adding the subscription to both this and
			// disposer stops the timer when the object is destroyed or on the next Apply.
			Observable.Interval(TimeSpan.FromSeconds(3.0)).Select((long sec) => sec % 2 == 0).Subscribe(delegate(bool isEven)
			{
				ApplySums(avatarContainers, isEven);
			}).AddTo(this)
				.AddTo(disposer);
		}
	}

	private void ResetLabels()
	{
		avatarCountLabel.text = Localization.Format("TradeShip.ContainerView.Status.AvatarCount", 0);
		dressCodeLabel.text = Localization.Format("TradeShip.ContainerView.Status.DressCodeAverage", 0);
		captainCharacterLabel.text = "-";
		vitalityLabel.text = "0";
		intelligenceLabel.text = "0";
		charmLabel.text = "0";
		fishingLabel.text = "0";
		huntingLabel.text = "0";
		talkingLabel.text = "0";
		voyagingLabel.text = "0";
	}

	/// <summary>
	/// Only vitality, intelligence and charm switch between raw sums and TradeDecorator text; the
	/// four skill sums are always plain numbers. For an empty list all seven labels become "-",
	/// replacing the "0" that ResetLabels wrote.
	/// </summary>
	private void ApplySums(List<TradeShipAvatarContainerModel> containers, bool isShowRawValue)
	{
		if (containers.Any())
		{
			int vitality = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.ability.vitality).Sum();
			if (isShowRawValue)
			{
				vitalityLabel.text = vitality.ToString();
			}
			else
			{
				vitalityLabel.text = TradeDecorator.AvatarAbilityVitalityText(vitality);
			}
			int intelligence = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.ability.intelligence).Sum();
			if (isShowRawValue)
			{
				intelligenceLabel.text = intelligence.ToString();
			}
			else
			{
				intelligenceLabel.text = TradeDecorator.AvatarAbilityIntelligenceText(intelligence);
			}
			int charm = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.ability.charm).Sum();
			if (isShowRawValue)
			{
				charmLabel.text = charm.ToString();
			}
			else
			{
				charmLabel.text = TradeDecorator.AvatarAbilityCharmText(charm);
			}
			fishingLabel.text = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.skill.FishingLevel).Sum().ToString();
			huntingLabel.text = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.skill.HuntingLevel).Sum().ToString();
			talkingLabel.text = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.skill.TalkingLevel).Sum().ToString();
			voyagingLabel.text = containers.Select((TradeShipAvatarContainerModel c) => c.Avatar.skill.VoyagingLevel).Sum().ToString();
		}
		else
		{
			vitalityLabel.text = "-";
			intelligenceLabel.text = "-";
			charmLabel.text = "-";
			fishingLabel.text = "-";
			huntingLabel.text = "-";
			talkingLabel.text = "-";
			voyagingLabel.text = "-";
		}
	}
}

/*
 * Lets the player edit church search criteria on a private copy before starting a search. Each
 * criterion button pushes a select screen through OpenSelectUI and gives it a setter that writes
 * the copy and refreshes the matching label. The search button hands the copy to onStartSearch and
 * closes the window, so nothing reaches the caller unless a search is started.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class ChurchSearchView : BaseUI
{
	[SerializeField]
	private UILabel ageLabel;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private UILabel skill1Label;

	[SerializeField]
	private UILabel skill2Label;

	[SerializeField]
	private UILabel skill3Label;

	[SerializeField]
	private GameObject marriageActivityCheckIcon;

	/// <summary>
	/// A copy made in Initialize; the caller's object is not edited here.
	/// </summary>
	private ChurchSearchParameter searchParameter;

	public Action<ChurchSearchParameter> onStartSearch;

	public Action<List<AvatarModel>> onEndSearch;

	public void Initialize(ChurchSearchParameter parameter)
	{
		// Initialize must run before any button is used, since every setter writes through this
		// copy.
		searchParameter = new ChurchSearchParameter(parameter);
		SetAge(searchParameter.ageMin, searchParameter.ageMax);
		SetRank(searchParameter.rankCategory);
		SetSkill1(searchParameter.skill1Type, searchParameter.skill1Level);
		SetSkill2(searchParameter.skill2Type, searchParameter.skill2Level);
		SetSkill3(searchParameter.skill3Type, searchParameter.skill3Level);
		marriageActivityCheckIcon.SetActive(searchParameter.marriageActivity);
	}

	public void OnAgeButton()
	{
		ChurchSelectAgeView churchSelectAgeView = OpenSelectUI<ChurchSelectAgeView>(Localization.Get("ChurchSelectAgeView.Title"));
		churchSelectAgeView.set = SetAge;
	}

	public void OnRankButton()
	{
		ChurchSelectRankView churchSelectRankView = OpenSelectUI<ChurchSelectRankView>(Localization.Get("ChurchSelectRankView.Title"));
		churchSelectRankView.set = SetRank;
	}

	public void OnSkill1Button()
	{
		ChurchSelectSkillView churchSelectSkillView = OpenSelectUI<ChurchSelectSkillView>(Localization.Get("ChurchSelectSkillView.Title1"));
		churchSelectSkillView.set = SetSkill1;
	}

	public void OnSkill2Button()
	{
		ChurchSelectSkillView churchSelectSkillView = OpenSelectUI<ChurchSelectSkillView>(Localization.Get("ChurchSelectSkillView.Title2"));
		churchSelectSkillView.set = SetSkill2;
	}

	public void OnSkill3Button()
	{
		ChurchSelectSkillView churchSelectSkillView = OpenSelectUI<ChurchSelectSkillView>(Localization.Get("ChurchSelectSkillView.Title3"));
		churchSelectSkillView.set = SetSkill3;
	}

	public void OnMarriageActivityButton()
	{
		// The icon's active state is the value stored in the criteria.
		marriageActivityCheckIcon.SetActive(!marriageActivityCheckIcon.activeSelf);
		searchParameter.marriageActivity = marriageActivityCheckIcon.activeSelf;
	}

	public void OnSearchButton()
	{
		// onStartSearch is called without a null check, so it has to be assigned before this
		// button is used.
		onStartSearch(searchParameter);
		navigation.BaseUI.Close();
	}

	private void SetAge(int min, int max)
	{
		searchParameter.ageMin = min;
		searchParameter.ageMax = max;
		ageLabel.text = searchParameter.AgeText;
	}

	private void SetRank(MstRank.Categories category)
	{
		searchParameter.rankCategory = category;
		rankLabel.text = searchParameter.RankCategoryText;
	}

	private void SetSkill1(Skill.Type type, int level)
	{
		searchParameter.skill1Type = type;
		searchParameter.skill1Level = level;
		skill1Label.text = searchParameter.Skill1Text;
	}

	private void SetSkill2(Skill.Type type, int level)
	{
		searchParameter.skill2Type = type;
		searchParameter.skill2Level = level;
		skill2Label.text = searchParameter.Skill2Text;
	}

	private void SetSkill3(Skill.Type type, int level)
	{
		searchParameter.skill3Type = type;
		searchParameter.skill3Level = level;
		skill3Label.text = searchParameter.Skill3Text;
	}

	/// <summary>
	/// Creates the select screen, sets its title, adds it under the navigation root and pushes it;
	/// callers attach the set callback to the returned screen.
	/// </summary>
	private T OpenSelectUI<T>(string title) where T : ChurchSelectUI
	{
		T t = UIManager.Instance.GenerateUI<T>();
		t.titleLabel.text = title;
		navigation.BaseUI.AddChild(t);
		navigation.PushUI(t);
		return t;
	}
}

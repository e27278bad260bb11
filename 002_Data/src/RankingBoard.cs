/*
 * Ranking board facility and the RankingBundle container it hands to the ranking window. The board
 * shows a new-ranking effect at home when the user's settings flag one, and a tap opens the window
 * once, clearing that flag. RankingBundle keeps one model list per category plus the owner's index
 * per category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class RankingBoard : TileObject
{
	[SerializeField] private GameObject newRankingEffect;
    [SerializeField] private Animator newRankingEffectAnimator;
	[SerializeField] private string tapSe = string.Empty;

    RankingWindow window = null;
	/// <summary>
	/// Both bundles start empty, and these same instances are handed to the window when it opens.
	/// </summary>
	RankingBundle globalRankingData = new RankingBundle();
	RankingBundle friendRankingData = new RankingBundle();

	public override void Start()
	{
		base.Start();
		
		var existNewRanking = (SceneContext.IsHome && Game.User.settings.existNewRanking);
		this.newRankingEffect.SetActive(existNewRanking);
		this.newRankingEffectAnimator.SetBool("existNewRanking", existNewRanking);
	}

	public override void OnTap(bool isHome)
	{
		if (tapSe != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(tapSe);
		}

		base.OnTap(isHome);
		// The window opens only while no reference is held, and the new-ranking flag is cleared on
		// that open.
		if(window == null)
		{
			window = SingletonBehaviour<UIManager>.Instance.PresentUI<RankingWindow>("RankingWindow", null);
			window.Initialize(globalRankingData, friendRankingData);
			Game.User.settings.existNewRanking = false;
			this.newRankingEffect.SetActive(false);
		}
	}
}

public class RankingBundle
{
	private List<RankingModel> modelsPopular = new List<RankingModel>();
	private List<RankingModel> modelsLevel = new List<RankingModel>();
	private List<RankingModel> modelsRank = new List<RankingModel>();
	private Dictionary<RankingModel.Category, int> ownersRankingIndexData = new Dictionary<RankingModel.Category, int>();

	/// <summary>
	/// Returns the live list, so AddRankingModels and other callers change the bundle's contents
	/// directly; any other category throws.
	/// </summary>
	public List<RankingModel> GetRankingModels(RankingModel.Category category)
	{
		switch(category)
		{
		case RankingModel.Category.Popularity:
			return modelsPopular;
		case RankingModel.Category.Level:
			return modelsLevel;
		case RankingModel.Category.RankPoint:
			return modelsRank;
		}
		throw new Exception("Undefined category");
	}

	public void AddRankingModels(RankingModel.Category category, List<RankingModel> models)
	{
		var list = GetRankingModels(category);
		list.AddRange(models);
	}

	public void Clear()
	{
		modelsPopular.Clear();
		modelsLevel.Clear();
		modelsRank.Clear();
		this.ownersRankingIndexData.Clear();
	}

	public void SetOwnersRankingIndex(RankingModel.Category category, int ownersRankingIndex)
	{
		// Dictionary.Add throws on a repeated category, so each category can be set once between
		// calls to Clear.
		this.ownersRankingIndexData.Add(category, ownersRankingIndex);
	}
	public int GetOwnersRankingIndex(RankingModel.Category category)
	{
		// A missing category yields 0, the same as a stored index of 0; ExistOwnersRankingIndex
		// tells them apart.
		int index = 0;
		this.ownersRankingIndexData.TryGetValue(category, out index);
		return index;
	}
	public bool ExistOwnersRankingIndex(RankingModel.Category category)
	{
		return this.ownersRankingIndexData.ContainsKey(category);
	}
}

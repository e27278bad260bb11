/*
 * Genre and category buttons above the ranking list. UpdateView marks the current genre and
 * category as selected by giving them the selecting sprite and disabling them, while the other
 * buttons get the normal sprite and stay enabled. DisableButtons switches all five off during a
 * load, and the next UpdateView turns the unselected ones back on. Taps forward a fixed genre or
 * category to the callbacks passed to Initialize.
 */
using UnityEngine;
using System;

public class RankingViewHeader : MonoBehaviour
{

	private const string SelectingButtonSprite = "AffirmationSmallButton";
	private const string NormalButtonSprite = "SubSmallButton";

	[SerializeField]
	private UIButton friendButton;
	
	[SerializeField]
	private UIButton globalButton;
	
	[SerializeField]
	private UIButton popularButton;
	
	[SerializeField]
	private UIButton levelButton;
	
	[SerializeField]
	private UIButton rankButton;

	private Action<RankingModel.Genre> onGenreButton;

	private Action<RankingModel.Category> onCategoryButton;

	public void Initialize (Action<RankingModel.Genre> onGenreButton,
	                        Action<RankingModel.Category> onCategoryButton)
	{
		this.onGenreButton = onGenreButton;
		this.onCategoryButton = onCategoryButton;

		// The friend button is made active whenever the header is initialized.
		friendButton.gameObject.SetActive (true);
	}

	public void UpdateView(RankingModel.Genre genre, RankingModel.Category category)
	{
		UpdateGenreButtonView (genre);
		UpdateCategoryButtonView (category);
	}

	public void DisableButtons()
	{
		// Switches off even the selected buttons; UpdateView later decides again which ones are
		// enabled.
		friendButton.isEnabled = false;
		globalButton.isEnabled = false;

		popularButton.isEnabled = false;
		levelButton.isEnabled = false;
		rankButton.isEnabled = false;
	}

	private void UpdateGenreButtonView(RankingModel.Genre genre)
	{
		SetGenreButton (genre, 
		                RankingModel.Genre.Friend,
		                friendButton);
		SetGenreButton (genre, 
		                RankingModel.Genre.Global,
		                globalButton);
	}

	private void UpdateCategoryButtonView(RankingModel.Category category)
	{
		SetCategoryButton (category, 
		                RankingModel.Category.Popularity,
		                popularButton);
		SetCategoryButton (category, 
		                RankingModel.Category.Level,
		                levelButton);
		SetCategoryButton (category, 
		                RankingModel.Category.RankPoint,
		                rankButton);
	}

	private void SetGenreButton(RankingModel.Genre current,
	                            RankingModel.Genre genre,
	                            UIButton button)
	{
		if (current == genre) {
			SelectingButton (button);
		} else {
			NonSelectButtion(button);
		}
	}

	private void SetCategoryButton(RankingModel.Category current,
	                            RankingModel.Category category,
	                            UIButton button)
	{
		if (current == category) {
			SelectingButton (button);
		} else {
			NonSelectButtion(button);
		}
	}

	private void SelectingButton(UIButton button)
	{
		button.normalSprite = SelectingButtonSprite;
		// Disabling the selected button stops it from sending the genre or category that is
		// already shown.
		button.isEnabled = false;
	}

	private void NonSelectButtion(UIButton button)
	{
		button.normalSprite = NormalButtonSprite;
		// Unselected buttons go back to the normal sprite and are enabled, undoing any earlier
		// DisableButtons call.
		button.isEnabled = true;
	}



	public void OnFriendButton()
	{
		// Taps before Initialize do nothing because no callback is set yet.
		if (onGenreButton != null) {
			onGenreButton (RankingModel.Genre.Friend);
		}
	}

	public void OnGlobalButton()
	{
		if (onGenreButton != null) {
			onGenreButton (RankingModel.Genre.Global);
		}
	}

	public void OnPopularButton()
	{
		if (onCategoryButton != null) {
			onCategoryButton (RankingModel.Category.Popularity);
		}
	}

	public void OnLevelButton()
	{
		if (onCategoryButton != null) {
			onCategoryButton (RankingModel.Category.Level);
		}
	}

	public void OnRankButton()
	{
		if (onCategoryButton != null) {
			onCategoryButton (RankingModel.Category.RankPoint);
		}
	}
}

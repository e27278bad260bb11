/*
 * Shows the selected decoration category as a three-icon carousel (left, current, right) and moves
 * it one step per button press, reporting the new category to the caller. Initialize must run
 * first: it stores the category and callback, builds a spare fourth icon and fills the three
 * visible sprites. A button press changes the category first. MoveIcons then starts the tweens,
 * gives the spare icon its sprite and rotates the four icon fields so that each again names the
 * sprite in its slot. The isMoving flag blocks further presses until the spare icon's tween
 * finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecoCategorySelector : MonoBehaviour
{
	/// <summary>
	/// All and CategoryMin share 0, and Recommend and CategoryMax share 9. GetNextCategory wraps
	/// between these ends, so the numeric order is the carousel order.
	/// </summary>
	public enum Category
	{
		CategoryMin = 0,
		All = 0,
		Flower = 1,
		Fence = 2,
		Road = 3,
		Crystal = 4,
		Money = 5,
		Action = 6,
		Present = 7,
		Trophy = 8,
		Recommend = 9,
		CategoryMax = 9
	}

	[Serializable]
	private struct CategorySprite
	{
		public Category category;

		public string spriteName;
	}

	private static readonly string NextIconName = "NextSprite";

	private static readonly string CurrentIconName = "CurrentSprite";

	private static readonly string LeftIconName = "LeftSprite";

	private static readonly string RightIconName = "RightSprite";

	[SerializeField]
	private UISprite leftIcon;

	[SerializeField]
	private UISprite rightIcon;

	[SerializeField]
	private UISprite currentIcon;

	[SerializeField]
	private Transform leftPosition;

	[SerializeField]
	private Transform rightPosition;

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private List<CategorySprite> categorySprites;

	[SerializeField]
	private float tweenDuration = 0.2f;

	/// <summary>
	/// A spare fourth sprite that slides in from the off-screen side during a move. Afterwards it
	/// is reassigned to the icon that just slid out, so the four references rotate.
	/// </summary>
	private UISprite nextIcon;

	/// <summary>
	/// Set by MoveIcons and cleared only when the spare icon's position tween finishes. Both button
	/// handlers ignore input while it is true.
	/// </summary>
	private bool isMoving;

	private Action<Category> onSelect;

	private Category currentCategory;

	public void Initialize(Category category, Action<Category> onSelect)
	{
		currentCategory = category;
		this.onSelect = onSelect;
		CreateNextIcon();
		SetIcons();
	}

	private void SetIcons()
	{
		currentIcon.spriteName = FindCategoryIconName(currentCategory);
		Category leftCategory = GetNextCategory(currentCategory, true);
		Category rightCategory = GetNextCategory(currentCategory, false);
		leftIcon.spriteName = FindCategoryIconName(leftCategory);
		rightIcon.spriteName = FindCategoryIconName(rightCategory);
	}

	/// <summary>
	/// isLeft true slides the icons leftward (right button). Every tween starts before the fields
	/// are swapped, so each reads its destination from the icon holding that slot now. Example: at
	/// Flower, the right button sets Fence. The old right icon (Fence) moves to the centre, the old
	/// current (Flower) moves to the left, the old left (All) goes off to leftPosition, and the
	/// spare enters from rightPosition showing Road.
	/// </summary>
	private void MoveIcons(bool isLeft)
	{
		isMoving = true;
		TweenCurrentIcon(isLeft);
		TweenLeftIcon(isLeft);
		TweenRightIcon(isLeft);
		TweenNextIcon(isLeft);
		SetNextIconSprite(isLeft);
		// The fields are rotated so each names the sprite now in its slot, and the object names
		// are reset to match.
		UISprite uISprite = nextIcon;
		if (isLeft)
		{
			nextIcon = leftIcon;
			leftIcon = currentIcon;
			currentIcon = rightIcon;
			rightIcon = uISprite;
		}
		else
		{
			nextIcon = rightIcon;
			rightIcon = currentIcon;
			currentIcon = leftIcon;
			leftIcon = uISprite;
		}
		nextIcon.name = NextIconName;
		leftIcon.name = LeftIconName;
		currentIcon.name = CurrentIconName;
		rightIcon.name = RightIconName;
	}

	private void TweenCurrentIcon(bool isLeft)
	{
		if (isLeft)
		{
			TweenPosition.Begin(currentIcon.gameObject, tweenDuration, leftIcon.transform.localPosition);
			TweenColor.Begin(currentIcon.gameObject, tweenDuration, leftIcon.color);
			TweenScale.Begin(currentIcon.gameObject, tweenDuration, leftIcon.transform.localScale);
		}
		else
		{
			TweenPosition.Begin(currentIcon.gameObject, tweenDuration, rightIcon.transform.localPosition);
			TweenColor.Begin(currentIcon.gameObject, tweenDuration, rightIcon.color);
			TweenScale.Begin(currentIcon.gameObject, tweenDuration, rightIcon.transform.localScale);
		}
	}

	/// <summary>
	/// The outgoing icon only moves to the off-screen anchor; its colour and scale are left
	/// unchanged.
	/// </summary>
	private void TweenLeftIcon(bool isLeft)
	{
		if (isLeft)
		{
			TweenPosition.Begin(leftIcon.gameObject, tweenDuration, leftPosition.localPosition);
			return;
		}
		TweenPosition.Begin(leftIcon.gameObject, tweenDuration, currentIcon.transform.localPosition);
		TweenColor.Begin(leftIcon.gameObject, tweenDuration, currentIcon.color);
		TweenScale.Begin(leftIcon.gameObject, tweenDuration, currentIcon.transform.localScale);
	}

	private void TweenRightIcon(bool isLeft)
	{
		if (isLeft)
		{
			TweenPosition.Begin(rightIcon.gameObject, tweenDuration, currentIcon.transform.localPosition);
			TweenColor.Begin(rightIcon.gameObject, tweenDuration, currentIcon.color);
			TweenScale.Begin(rightIcon.gameObject, tweenDuration, currentIcon.transform.localScale);
		}
		else
		{
			TweenPosition.Begin(rightIcon.gameObject, tweenDuration, rightPosition.localPosition);
		}
	}

	private void TweenNextIcon(bool isLeft)
	{
		if (!(nextIcon == null))
		{
			TweenPosition tweenPosition;
			if (isLeft)
			{
				// The spare is snapped to the incoming side's anchor position and scale, then
				// slides to the outer slot. Only its position is tweened.
				nextIcon.transform.localPosition = rightPosition.localPosition;
				nextIcon.transform.localScale = rightPosition.localScale;
				tweenPosition = TweenPosition.Begin(nextIcon.gameObject, tweenDuration, rightIcon.transform.localPosition);
			}
			else
			{
				nextIcon.transform.localPosition = leftPosition.localPosition;
				nextIcon.transform.localScale = leftPosition.localScale;
				tweenPosition = TweenPosition.Begin(nextIcon.gameObject, tweenDuration, leftIcon.transform.localPosition);
			}
			// Only this tween reports completion. It has the same duration as the others, so its
			// end marks the end of the move.
			tweenPosition.SetOnFinished(new EventDelegate(this, "OnMoveFinished"));
		}
	}

	private void OnMoveFinished()
	{
		isMoving = false;
	}

	private void CreateNextIcon()
	{
		// The spare is built once, from leftIcon under the panel, and reused on later Initialize
		// calls. Its sprite stays empty until the first move.
		if (!(nextIcon != null))
		{
			nextIcon = Util.InstantiateTo<UISprite>(panel.gameObject, leftIcon.gameObject);
			nextIcon.gameObject.name = NextIconName;
			nextIcon.spriteName = string.Empty;
		}
	}

	private void SetNextIconSprite(bool moveLeft)
	{
		if (!(nextIcon == null))
		{
			// currentCategory is already the new value here, so the spare shows the neighbour
			// beyond it on the incoming side. Moving left, it gets current plus one.
			Category nextCategory = GetNextCategory(currentCategory, !moveLeft);
			nextIcon.spriteName = FindCategoryIconName(nextCategory);
		}
	}

	private string FindCategoryIconName(Category category)
	{
		// List.Find returns default(CategorySprite) when nothing matches, which gives a null name.
		CategorySprite categorySprite = categorySprites.Find((CategorySprite c) => c.category == category);
		return categorySprite.spriteName;
	}

	/// <summary>
	/// Steps one value down when isLeft, otherwise up, with wrapping. Left from All gives
	/// Recommend; right from Recommend gives CategoryMin, which is All.
	/// </summary>
	private Category GetNextCategory(Category category, bool isLeft)
	{
		if (isLeft)
		{
			if (category == Category.All)
			{
				category = Category.Recommend;
			}
			else
			{
				category--;
			}
		}
		else if (category == Category.Recommend)
		{
			category = Category.CategoryMin;
		}
		else
		{
			category++;
		}
		return category;
	}

	public void OnLeftButton()
	{
		if (!isMoving)
		{
			// The left button picks the previous category and slides the icons rightward, bringing
			// the left icon to the centre.
			currentCategory = GetNextCategory(currentCategory, true);
			MoveIcons(false);
			// The callback fires immediately, before the animation ends.
			if (onSelect != null)
			{
				onSelect(currentCategory);
			}
		}
	}

	public void OnRightButton()
	{
		if (!isMoving)
		{
			currentCategory = GetNextCategory(currentCategory, false);
			MoveIcons(true);
			if (onSelect != null)
			{
				onSelect(currentCategory);
			}
		}
	}
}

/*
 * Shows a row of stars for a skill. Each Star holds alternative objects for no level, the viewer's
 * own personal level, another player's personal level, the own family level and another family's
 * level. ReceiveSettings records whose levels are shown, clears every star and then lights the
 * first N stars for the family and personal levels. StartFadeLoop turns on the animators of stars
 * above the current level to preview a level gain.
 */
using UnityEngine;

public class SkillStars : MonoBehaviour
{
	[System.Serializable]
	public class Star
	{
		public GameObject none;
		public GameObject mine;
		public GameObject other;
		public GameObject family;
		public GameObject otherFamily;

		/// <summary>
		/// The Animator is looked up once and cached; if mine has none, the lookup is repeated on
		/// each access.
		/// </summary>
		private Animator _mineAnimator;
		public Animator MineAnimator
		{
			get
			{
				if ( _mineAnimator == null )
				{
					_mineAnimator = mine.GetComponent<Animator>();
				}

				return _mineAnimator;
			}
		}

		private Animator _familyAnimator;
		public Animator FamilyAnimator
		{
			get
			{
				if ( _familyAnimator == null )
				{
					_familyAnimator = family.GetComponent<Animator>();
				}

				return _familyAnimator;
			}
		}
	}

	[SerializeField]
	private Star[] stars;

	private bool dispOther;
	private bool dispOtherFamily;

	/// <summary>
	/// A null level skips that layer, so only the cleared empty stars remain for it.
	/// </summary>
	public void ReceiveSettings( int? familyLevel=null, bool otherFamily=false, int? personalLevel=null, bool other=false )
	{
		dispOther = other;
		dispOtherFamily = otherFamily;

		Clear();

		if ( familyLevel != null )
		{
			SetFamilyLevel( (int)familyLevel );
		}

		if ( personalLevel != null )
		{
			SetPersonalLevel( (int)personalLevel );
		}
	}

	public void Clear()
	{
		foreach ( Star star in stars )
		{
			star.none.SetActive( true );
			star.mine.SetActive( false );
			star.other.SetActive( false );
			star.family.SetActive( false );
			star.otherFamily.SetActive( false );

			// fade の alpha をもとに戻す.
			if ( star.MineAnimator != null )
			{
				star.mine.GetComponent<UISprite>().alpha = 1;
				star.MineAnimator.enabled = false;
			}
			if ( star.FamilyAnimator != null )
			{
				star.family.GetComponent<UISprite>().alpha = 1;
				star.FamilyAnimator.enabled = false;
			}
		}
	}

	/// <summary>
	/// Lights stars 0 to level-1, for example level 3 lights stars 0, 1 and 2; a level above
	/// stars.Length runs past the array.
	/// </summary>
	public void SetFamilyLevel( int level )
	{
		for ( int i=0; i<level; i++ )
		{
			SetFamilyStar( stars[i], true );
		}
	}

	public void SetPersonalLevel( int level )
	{
		for ( int i=0; i<level; i++ )
		{
			SetPersonalStar( stars[i], true );
		}
	}

	/// <summary>
	/// Example with 5 stars, level 2, afterLevel 4 and familyLevel 3: stars 2 and 3 get an animated
	/// own star, only star 3 also gets an animated family star, and star 4 is left alone.
	/// </summary>
	public void StartFadeLoop( int level, int afterLevel, int familyLevel )
	{
		for ( int i=level; i<stars.Length; i++ )
		{
			if ( i < afterLevel )
			{
				stars[i].mine.SetActive( true );
				stars[i].MineAnimator.enabled = true;
				if (familyLevel <= i)
				{
					stars[i].family.SetActive(true);
					stars[i].FamilyAnimator.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// dispOtherFamily chooses between the own and the other-family object, and flag false hides
	/// both.
	/// </summary>
	private void SetFamilyStar( Star star, bool flag )
	{
		star.family.SetActive( dispOtherFamily ? false : flag );
		star.otherFamily.SetActive( !dispOtherFamily ? false : flag );
	}

	private void SetPersonalStar( Star star, bool flag )
	{
		star.mine.SetActive( dispOther ? false : flag );
		star.other.SetActive( !dispOther ? false : flag );
	}
}

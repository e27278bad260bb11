/// <summary>
/// Base for facilities that change with user rank. A level-up calls ChangeRank, which by default
/// asks FacilityManager to change this facility. IsExpandable is true only when a next expansion
/// exists whose required level is at or below the user's level.
/// </summary>
public abstract class RankUpFacilityBase : FacilityBase
{
	protected RankUpFacilityBase()
	{
	}

	protected virtual void ChangeRank(int userRank)
	{
		SingletonBehaviour<FacilityManager>.Instance.ChangeFacility(this);
	}

	public virtual void SwitchFacility(RankUpFacilityBase before)
	{
	}

	public virtual void ShowLevelUpEffect(int userRank)
	{
		this.ChangeRank(userRank);
	}

	public bool IsExpandable
	{
		get
		{
			global::Model.MstFacilityExpansion mstFacilityExpansion = this.Model.NextExpansion;
			if (mstFacilityExpansion == null)
			{
				return false;
			}
			if (mstFacilityExpansion.RequiredLevel > IngameController.Instance.User.Level)
			{
				return false;
			}
			return true;
		}
	}
}

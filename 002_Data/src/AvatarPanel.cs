/*
 * Displays an avatar model in a UIAvatarView with a set of status icons, and queues stat-change
 * effects over it. Initialize stores the avatar, the optional proposal list, the flip flag and an
 * optional animation request. UpdateView then loads the view, picks an animation and rebuilds the
 * icons. Icons are filtered by the IconOption flags in Option and are only recomputed in
 * Initialize, so Option must be set first. Power up and down requests go into a list that one
 * coroutine drains, starting each effect once the previous one has passed progress 0.55.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarPanel : MonoBehaviour
{
	/// <summary>
	/// Each flag allows one icon; a false flag keeps that icon hidden whatever the avatar state.
	/// Default enables every flag except proposalSent and enableProposalIfOtherAvatar, while None
	/// is the zero value and disables all of them.
	/// </summary>
	public struct IconOption
	{
		public bool head;
		public bool married;
		public bool marriageActivity;
		public bool bringFriend;
		public bool ob;
		public bool proposalSent;
		public bool proposalReceived;
		public bool proposalHesitant;
		public bool enableProposalIfOtherAvatar;

		public static IconOption Default
		{
			get
			{
				return new IconOption()
				{
					head = true,
					married = true,
					proposalSent = false,
					proposalReceived = true,
					proposalHesitant = true,
					marriageActivity = true,
					bringFriend = true,
					ob = true,
					enableProposalIfOtherAvatar = false,
				};
			}
		}
		public static IconOption None
		{
			get
			{
				return new IconOption();
			}
		}
	}

	protected AvatarModel avatar;
	protected List<ProposalModel> proposals;
	protected bool flip;
	protected AnimationRequest? animRequest;

	[SerializeField] protected UIAvatarView avatarView;
	[SerializeField] protected GameObject iconOfferOfMarrige;
	[SerializeField] protected GameObject iconAgony;
	[SerializeField] protected GameObject iconFamilyHead;
	[SerializeField] protected GameObject iconMarried;
	[SerializeField] protected GameObject iconPropose;
	[SerializeField] protected LookingPartnerIcon iconKonkatu;
	[SerializeField] protected GameObject iconOB;
	[SerializeField] protected GameObject iconBringFriend;

	[SerializeField] protected NGUIAvatarIcon avatarIcon;
    [SerializeField] protected UIGrid iconGrid;

	/// <summary>
	/// Starts as Default, so a panel shows icons unless Option is replaced.
	/// </summary>
	private IconOption option = IconOption.Default;

	public IconOption Option
	{
		get
		{
			return option;
		}
		set
		{
			option = value;
		}
	}

	public LoadingIcon.Type LoadingIconType
	{
		set
		{
			avatarView.LoadingIconType = value;
		}
	}

	/// <summary>
	/// Readies the view's loading icon and hides every status icon, for use before an avatar is
	/// assigned.
	/// </summary>
	public void Prepare()
	{
		avatarView.PrepareLoadingIcon();
		HideIcon();
	}

	/// <summary>
	/// A null proposalModels shows no proposal icons; a null animRequest makes UpdateView sync the
	/// view to the avatar's own animation instead.
	/// </summary>
	public virtual void Initialize( AvatarModel avatarModel, List<ProposalModel> proposalModels = null,
		bool flip = false, AnimationRequest? animRequest = null) {
		avatar = avatarModel;
		proposals = proposalModels;
		this.flip = flip;
		this.animRequest = animRequest;
		UpdateView();
	}

	public void SetScale(float scale) {
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}

	public NGUIAvatarBase Control {
		get {
			return avatarView.Control;
		}
	}

	public UIAvatarView AvatarView {
		get {
			return avatarView;
		}
	}

    private void UpdateView()
    {
        avatarView.Load( avatar );
        avatarView.Flip = flip;

	    if (!animRequest.HasValue) {
		    avatarView.Control.SyncAnimation(avatar);
	    } else {
		    avatarView.Control.ChangeAnimation(animRequest.Value);
	    }
		UpdateIcon();
	}

	private void UpdateIcon()
	{
		// Everything is hidden first, so the branches below only switch icons on; only iconKonkatu
		// and iconFamilyHead are set from a bool.
		HideIcon();

		// A retired avatar shows at most the ob icon and skips the others, including the head
		// icon; a married one shows at most the married and head icons.
		if (avatar.retired)
		{
			if (Option.ob)
			{
				TryActive( iconOB, true );
			}
		}
		else
		{
			if (avatar.IsMarried)
			{
				if (Option.married)
				{
					TryActive( iconMarried, true );
				}
			}
			else
			{
				// Proposal icons appear for the current user's own avatars, or for any avatar when
				// enableProposalIfOtherAvatar is set. For example, another user's avatar under
				// Default options shows none.
				var isShowProposalOpt = (Game.User.Id == avatar.userId);
				if (Option.enableProposalIfOtherAvatar)
				{
					isShowProposalOpt = true;
				}

				if (proposals != null)
				{
					if (isShowProposalOpt) {

						if (Option.proposalSent)
						{
							// Sent proposals match fromAvatarId with no state check, while
							// received and hesitant ones match toAvatarId and also require Pending
							// or Hesitant.
							var ret = proposals.Find(p => p.fromAvatarId == avatar.id);
							if (ret != null)
							{
								TryActive(iconPropose, true);
							}
						}

						if (Option.proposalReceived)
						{
							var ret = proposals.Find(p => p.Pending && p.toAvatarId == avatar.id);
							if (ret != null)
							{
								TryActive( iconOfferOfMarrige, true );
							}
						}

						if (Option.proposalHesitant)
						{
							var ret = proposals.Find(p => p.Hesitant && p.toAvatarId == avatar.id);
							if (ret != null)
							{
								TryActive( iconAgony, true );
							}
						}
					}
				}

				// Only the user's own avatar qualifies, and only if a visible entry for it exists
				// in NpcSpouseSchedules.
				if (Option.bringFriend && Game.User.Id == avatar.userId && Game.User.NpcSpouseSchedules.Exists(s => s.AvatarId == avatar.id && s.IsVisible))
				{
					TryActive(iconBringFriend, true);
				}

				if (Option.marriageActivity)
				{
					TryActive( iconKonkatu.gameObject, avatar.MarriageActivity );
				}
			}

			if (Option.head)
			{
				TryActive( iconFamilyHead, avatar.IsHead );
			}
		}

		// UI アイコン
		if(avatarIcon != null) {
			avatarIcon.SetNGUIAvatar(avatarView.Control);
		}

        // リポジションする
        iconGrid.Reposition();
	}

	/// <summary>
	/// Subclasses can override this to hide more. TryActive ignores unassigned objects, but
	/// iconKonkatu must be assigned because its gameObject is read before that check.
	/// </summary>
	protected virtual void HideIcon()
	{
		TryActive( iconOfferOfMarrige, false );
		TryActive( iconAgony, false );
		TryActive( iconFamilyHead, false );
		TryActive( iconMarried, false );
		TryActive( iconPropose, false );
		TryActive( iconKonkatu.gameObject, false );
		TryActive( iconOB, false );
		TryActive( iconBringFriend, false );
	}

	protected void TryActive( GameObject obj, bool flag )
	{
		if (obj != null)
		{
			obj.SetActive( flag );
		}
	}

	public bool IsReady {
		get {
			return avatarView.IsReady;
		}
	}

	private class EffectRequest
	{
		public enum Type {
			Up,
			Down
		}

		public Type type;
		public string label;
		public int amount;

		public EffectRequest(Type type, string label, int amount) {
			this.type = type;
			this.label = label;
			this.amount = amount;
		}
	}

	/// <summary>
	/// Pending effect requests in arrival order. drawEffect is non-null while the drain coroutine
	/// runs, which stops the Show methods from starting a second one.
	/// </summary>
	List<EffectRequest> requestList = new List<EffectRequest>();

	IconEffect drawEffect;

	/// <summary>
	/// Queues the request and starts the drain only when none is running; a running drain picks it
	/// up later.
	/// </summary>
	public void ShowPowerUpEffect(string label, int amount) {

		requestList.Add(new EffectRequest(EffectRequest.Type.Up, label, amount));

		if(drawEffect == null) {
			StartCoroutine(AcceptEffectRequest());
		}
    }

    public void ShowPowerDownEffect(string label, int amount)
    {

        requestList.Add(new EffectRequest(EffectRequest.Type.Down, label, amount));

        if (drawEffect == null)
        {
            StartCoroutine(AcceptEffectRequest());
        }
    }

    /// <summary>
    /// For each request, this creates the effect, removes the request from the list, then waits
    /// frame by frame until the progress callback sees a factor above 0.55. Three requests queued
    /// together therefore start staggered, each after the previous passes 0.55. Clearing drawEffect
    /// at the end lets the next Show call start a new drain.
    /// </summary>
    IEnumerator AcceptEffectRequest() {

		while(requestList.Count > 0) {

			bool next = false;

			drawEffect = ShowIconEffect(requestList[0], factor => {

				// The first factor above 0.55 releases the wait; from then on the callback returns
				// false instead of true.
				if(factor > 0.55f) {
					next = true;
					return false;
				}

				return true;
			});

			requestList.RemoveAt(0);

			while(!next) {
				yield return null;
			}
		}

		drawEffect = null;
	}

	/// <summary>
	/// An Up request also instantiates a growth effect under this panel at the avatar centre. Both
	/// types launch a text icon at that same point, converted by TransformPoint because
	/// GetAvatarCenterPosition is local to this transform.
	/// </summary>
	IconEffect ShowIconEffect(EffectRequest request, System.Func<float, bool> onProgress) {

        IconEffect ret;
        if (request.type == EffectRequest.Type.Up)
        {
            Prefab growthObj = SharedPrefab.Find("UIEffectGrowth2");
            var effectObj = Util.InstantiateTo(gameObject, growthObj);
            effectObj.transform.localPosition = GetAvatarCenterPosition();

            ret = SingletonBehaviour<IconLauncher>.Instance.CreatePopTextIcon(
                transform.TransformPoint(GetAvatarCenterPosition()), request.label, request.amount, onProgress);
        }
        else
        {
            ret = SingletonBehaviour<IconLauncher>.Instance.CreateFallTextIcon(
                transform.TransformPoint(GetAvatarCenterPosition()), request.label, request.amount, onProgress);

        }
        return ret;
	}

	private Vector3 GetAvatarCenterPosition()
	{
		// The view's local position plus its Center offset gives a point in this panel's local
		// space.
		return avatarView.transform.localPosition + avatarView.Center;
	}

	/// <summary>
	/// 恋結活動中のアイコンを更新する
	/// </summary>
	public void UpdateLookingPartnerIcon()
	{
		// Clears the icon's children and forces it active so its animator can run, then plays the
		// enable or disable animation to match avatar.MarriageActivity.
		Util.DeleteAllChildren(iconKonkatu.transform);

		if(!iconKonkatu.gameObject.activeSelf)
		{
			iconKonkatu.gameObject.SetActive(true);
		}

		if(avatar.MarriageActivity)
		{
			iconKonkatu.PlayEnableAnimation();
		}
		else
		{
			iconKonkatu.PlayDisableAnimation();
		}
	}
}

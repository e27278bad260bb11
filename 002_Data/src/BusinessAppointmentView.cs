/*
 * Builds and drives a screen for choosing which avatar handles a business request. Initialize
 * fills avatarItems from the user's workable avatars, orders them and hands them to a recycling
 * scroll view. UpdateView then works out the selection, the assignment markers and which buttons
 * show from business, requestModel and selectingItem, and it runs again after each tap. The public
 * button handlers choose a confirmation path based on whether an OB is already assigned and
 * whether the request is completed. Most of them then run an asynchronous call under a UI lock. On
 * success they update local BusinessManager state, fire onAppointment or onChangeRequest, and
 * close the navigation root.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UniLinq;
using UniRx.Triggers;
using System;
using UniPromise;


public class BusinessAppointmentView : BaseUI
{
	/// <summary>
	/// Per-row state. GenerateAvatarItems fixes the score, animation, avatar and OB flag when it
	/// builds the row; UpdateView and OnTapAvatarItem later rewrite isAssign and isSelecting.
	/// </summary>
	private class ItemData
	{
    public int reasonablePersent;
		public AnimationRequest animRequest;
		public AvatarModel avatar;
		public bool isOb;
		public bool isAssign;
		public bool isSelecting;
	}
  /// <summary>
  /// Score thresholds for GetAvatarAnimetionRequest: 100 or more picks the skillful animation, 50
  /// to 99 picks idle, and anything below 50 picks unskillful.
  /// </summary>
  private const int ReasonableBest = 100;
  private const int ReasonableBetter = 50;
  #region Editor
  [SerializeField] private Prefab businessAvatarItemPrefab;
  [SerializeField] private Prefab avatarStatusViewPrefab;
  [SerializeField] private GameObject avatarStatusViewPos;
  [SerializeField] private UIMultiColumnRollScrollView scrollView;
  [SerializeField] private UIGrid grid;
  [SerializeField] private UIButton obButton;
  [SerializeField] private UIButton changeBusinessButton;
  [SerializeField] private UIButton appointmentButton;
  [SerializeField] private UIButton cancelButton;
  [SerializeField] private UIButton obFriendButton;
  [SerializeField] private UILabel notFoundLabel;
  [SerializeField] private BusinessDetail detail;
  #endregion
  /// <summary>
  /// Rows in display order: an optional OB row at index 0, then assignable avatars by descending
  /// score, then mannerism avatars last. Scroll slots index straight into this list.
  /// </summary>
  List<ItemData> avatarItems = new List<ItemData>();
  BusinessModel business;
  BusinessRequestModel requestModel;
  private AvatarStatusView avatarStatusView;
  /// <summary>
  /// Row whose cursor is shown. It is null until UpdateView picks the first row, and it stays null
  /// when the list is empty.
  /// </summary>
  ItemData selectingItem;
  private ConfirmWindow changeConfirmWindow;


  // Actions
  public Action onAppointment;
  /// <summary>
  /// Receives the model handed to the success callback of requestModel.Destroy in ChangeBusiness.
  /// </summary>
  public Action<BusinessRequestModel> onChangeRequest;

	/// <summary>
	/// Must run before any button is used, since every later step reads business and requestModel.
	/// The status view is created only on the first call, so initializing again reuses it.
	/// </summary>
	public void Initialize(BusinessModel business,BusinessRequestModel requestModel)
	{
    this.business = business;
    this.requestModel = requestModel;
		if (avatarStatusView == null) {
			avatarStatusView = Util.InstantiateTo<AvatarStatusView> (avatarStatusViewPos, avatarStatusViewPrefab);
		}
    // Generate the Avatar list.
    var avatarItemCount=GenerateAvatarItems();
    // Initialize the view.
    UpdateView();
    // Create UIScrollView.
    SetUpScrollView();
    // The label shows only when GenerateAvatarItems returned 0 rows.
    notFoundLabel.gameObject.SetActive(avatarItemCount <= 0);
	}


	/// <summary>
	/// Updates the view.
	/// </summary>
	void UpdateView()
	{
		// Defaults the selection to the first row. Because GenerateAvatarItems puts the OB row at
		// index 0, an OB is preselected whenever it is present.
		if (selectingItem == null) {
      if (avatarItems.Count > 0)
      {
        avatarItems[0].isSelecting = true;
        selectingItem = avatarItems[0];
      }
		}
    detail.Initialize(requestModel);
    if (selectingItem != null)
    {
      avatarStatusView.Initialize(selectingItem.avatar, selectingItem.isOb);
    }
    // Avatar.
    if (requestModel.Avatar != null){
      // Sets the assignment marker. For the request's owner it marks the request's own avatar; for
      // a helper it marks the avatar that the helper entry for this request holds.
      foreach(var a in avatarItems){
        bool selected = false;
        // 担当者
        if(requestModel.userId == business.userId){
          selected = (requestModel.Avatar.id==a.avatar.id);
        }else{ // ヘルパー
          selected = business.myHelpers.Exists(helper=>helper.friendBusinessRequestId == requestModel.id && helper.Avatar.id == a.avatar.id);
        }
        a.isAssign =selected; 
      }
      // Cancel replaces appointment only when the selected row is the avatar already assigned to
      // this request.
      bool isSelectSameAvatarAndAssigned = false;
      // 担当者
      if(requestModel.userId == business.userId){
      // With an empty list nothing is selected, so nothing counts as the same assigned avatar.
      isSelectSameAvatarAndAssigned = selectingItem != null && (selectingItem.avatar.id == requestModel.Avatar.id);
      }else{// ヘルパー
        isSelectSameAvatarAndAssigned = selectingItem != null && business.myHelpers.Exists(helper=>helper.friendBusinessRequestId == requestModel.id && helper.Avatar.id == selectingItem.avatar.id);
      }
      // Show the cancel button and hide the appointment button if they are the same.
      cancelButton.gameObject.SetActive(isSelectSameAvatarAndAssigned);
      appointmentButton.gameObject.SetActive(!isSelectSameAvatarAndAssigned);
      // This isEnabled value, like the one in the unassigned branch, is overwritten at the end of
      // the method, so only a non-empty list decides whether the button is enabled.
      appointmentButton.isEnabled=!isSelectSameAvatarAndAssigned;
    }else{ // Unassigned.
      // Cancel button is hidden.
      cancelButton.gameObject.SetActive(false);
      appointmentButton.gameObject.SetActive(true);
      appointmentButton.isEnabled=true;
    }
    // OB information.
    var friendOrder = (requestModel.userId != business.userId);
    // friendOrder is true when the request belongs to another user. In that case the friend OB
    // button replaces the normal one and business change is hidden.
    obButton.gameObject.SetActive(!friendOrder);
    obFriendButton.gameObject.SetActive(friendOrder);
    // change business.
    changeBusinessButton.gameObject.SetActive(!friendOrder);
    // not usable if avatarItem is zero;
    appointmentButton.isEnabled=avatarItems.Count>0;
  }

  /// <summary>
  /// Generates the avatar items.
  /// </summary>
  int GenerateAvatarItems()
  {
    // Rebuilt from scratch on each call, so rows never pile up across Initialize calls.
    avatarItems.Clear();
    // Get a list (left side) of avatars that can be appointed.
    var appointableAvatars = GetWorkerAvatarModels();
    // Find an avatar (right-side) that is on the mannerism list.
    var mannerismAvatars = appointableAvatars.Where(w=>this.business.manneriAvatarIds.Contains(w.id.Value)).ToList();
    // Remove the avatar on the mannerism list (right side) from the list of avatars that can be appointed (left side).
    appointableAvatars.RemoveAll(w=>this.business.manneriAvatarIds.Contains(w.id.Value));

    // Add avatar which can assign.
    foreach (var normalItem in appointableAvatars)
    {
      var data=new ItemData();
      // GetAvatarAnimetionRequest turns this score into the row's animation; for example, 75 gives
      // idle.
      data.reasonablePersent=requestModel.GetAvatarReasonable(normalItem);
      data.animRequest=GetAvatarAnimetionRequest(data.reasonablePersent);
      data.avatar=normalItem;
      data.isOb=false;
      avatarItems.Add(data);
    }

    // Sort list.
    avatarItems.Sort(delegate (ItemData a, ItemData b)
    {
      // The comparator returns b minus a, so higher scores come first: with a=120 and b=40 it
      // returns -80 and a stays ahead. The OB and mannerism rows are added after sorting and are
      // not ordered by score.
      return b.reasonablePersent - a.reasonablePersent; // Sort them in descending order of points according to the business.
    });

    // Set up OB.

    // already ob assigned only
    if(requestModel.avatar!=null){
      // The OB row is added only when the request's avatar belongs to one of the user's helper
      // entries or the user owns the request, and only when obFlg is set.
      if(business.myHelpers.Exists(h=>h.avatar!=null&&h.avatar.id.Value==requestModel.avatar.id.Value)||requestModel.userId == business.userId){
        // ob-flg is true.
        if(requestModel.obFlg)
        {
          var obData=new ItemData();
          obData.reasonablePersent=requestModel.GetAvatarReasonable(requestModel.avatar);
          obData.animRequest=GetAvatarAnimetionRequest(obData.reasonablePersent);
          obData.avatar=requestModel.avatar;
          obData.isOb=requestModel.obFlg;
          // Inserted above the sorted rows, which makes it the default selection in UpdateView.
          avatarItems.Insert(0,obData);
        }
      }
    }

    // Add avatar which can't assign.
    foreach (var normalItem in mannerismAvatars)
    {
      var data=new ItemData();
      data.reasonablePersent=requestModel.GetAvatarReasonable(normalItem);
      // Mannerism rows use the tired animation whatever their score and stay at the end of the
      // list; AssignAvatar refuses them.
      data.animRequest=AnimationRequest.Avatar.Tired();
      data.avatar=normalItem;
      data.isOb=false;
      avatarItems.Add(data);
    }

    return avatarItems.Count;
  }

  /// <summary>
  /// Set up scrollview.
  /// </summary>
  void SetUpScrollView()
  {
    var index = 0;
    // Delete scrollview children.
    Util.DeleteAllChildren(this.grid.transform);
    // A throwaway object is passed to scrollView.Initialize and destroyed right after; the slots
    // it returns are filled with list items below.
    var tmpView=new GameObject();
    var prefabs=this.scrollView.Initialize(this.avatarItems.Count,tmpView,12);
    GameObject.Destroy(tmpView);

    // Only existing slots get an item here. Rows beyond them are bound by InitForItemAtIndex when
    // the scroll view calls onUpdateItem.
    for(var i=0;i<Mathf.Min(this.avatarItems.Count,prefabs.Count);i++){
      var prefab = prefabs[i];
      var listItem = Util.InstantiateTo<BusinessAppointmentListItem>(prefab.gameObject,this.businessAvatarItemPrefab);
      InitializeViewItem(listItem,avatarItems[i],index);
      index++;
    }

    // Reset scroll position.
    grid.repositionNow = true;
    grid.Reposition();
    scrollView.ResetPosition();
    
    // Hooked after the first binding, so later slot updates rebind recycled items from
    // avatarItems.
    scrollView.onUpdateItem=InitForItemAtIndex;
  }

  /// <summary>
  /// Copies one row onto a list item. The name pads the index to three digits, so 7 becomes
  /// item007.
  /// </summary>
  void InitializeViewItem(BusinessAppointmentListItem item,ItemData avatarItem,int index){
    item.gameObject.name=string.Format("item{0:000}",index);
    item.ReasonablePersent=avatarItem.reasonablePersent;
    var tmpRequest=avatarItem.animRequest;
    item.Initialize (avatarItem.avatar, tmpRequest,avatarItem.isOb);
    item.onTap=OnTapAvatarItem;
    item.SetActiveAppointmentObj(avatarItem.isAssign);
    item.SetActiveCursor(avatarItem.isSelecting);
  }

  void InitForItemAtIndex (int index, List<Transform> transforms)
  {
    for(var i=0;i<transforms.Count;i++){
      // Slot i shows row index+i. For example, with index 24, three slots and 26 rows, slots 0 and
      // 1 show rows 24 and 25 and slot 2 is hidden.
      var tindex=index+i;
      var tfs=transforms[i].GetComponentsInChildren<BusinessAppointmentListItem>(true);
      if (tindex < avatarItems.Count && tfs.Length>0) {
        transforms[i].gameObject.SetActive(true);
        InitializeViewItem(tfs[0],avatarItems[tindex],index);
      }else{
        transforms[i].gameObject.SetActive(false);
      }
    }
  }

  void OnTapAvatarItem (BusinessAppointmentListItem item)
  {
    if(selectingItem.Equals(item)){
      return;
    }
    // 選択状態を更新する
    scrollView.Objects.ForEach(g => {var li = g.GetComponentInChildren<BusinessAppointmentListItem>(true); if (li != null) { li.SetActiveCursor(false); }});
    // Cursors are cleared both on the visible objects and in the row data, because
    // InitializeViewItem restores a recycled slot's cursor from isSelecting.
    avatarItems.ForEach(a=>{a.isSelecting=false;});
    item.SetActiveCursor(true);
    // Matches by avatar id and takes the first match, so if two rows share an id the earlier one
    // is chosen.
    selectingItem=avatarItems.Where(i=>i.avatar.id == item.Avatar.id).FirstOrDefault();
    selectingItem.isSelecting=true;
    // Refreshes the status view and the cancel and appointment buttons for the new selection.
    UpdateView();
  }

  void OpenConflictDialog (string message)
  {
    // On OK the navigation root closes, which ends this screen.
    var window = ConfirmWindow.GenerateOK (message, null);
    window.onOK = (d) => 
    {
      if (navigation != null) {
        navigation.BaseUI.Close ();  
      }
    };
  }
  void OpenButlerConflictDialog (string message)
  {
    AvatarConfirmWindow.GenerateOKAsButler (message);
  }

  AvatarCollection GetWorkerAvatarModels ()
  {
    // Starts from the user's workable avatars, then removes assigned and busy ones.
    var normalAvatarModels = Game.User.Avatars.FindAll (a => {
      return a.Workable;
    });
    if (normalAvatarModels.Count > 0) {
      // An assigned avatar is removed in three cases. The first is when the request has no avatar.
      // The second is when it differs from the request's avatar, the user owns the request, and no
      // helper entry for the request holds a different avatar. The third is when it differs, the
      // user is a helper, and some business request holds it.
      foreach (var assigned in this.business.AssignedAvatars) {
        // Avatars available for allocation do not include allocated avatars.
        if(requestModel.avatar==null ||
          (requestModel.Avatar.id.Value != assigned.id.Value && requestModel.userId == business.userId && 
            (!this.business.myHelpers.Exists(h=> h.friendBusinessRequestId == requestModel.id && h.Avatar.id.Value != assigned.id.Value)))||
            (requestModel.Avatar.id.Value!=assigned.id.Value && requestModel.userId != business.userId &&
            // 依頼者でない場合は
              this.business.businessRequests.Exists(r=>r.Avatar!=null&&r.Avatar.id.Value == assigned.id.Value)
          )
        ){
          normalAvatarModels.RemoveAll (a => {
            return a.id.Value == assigned.id.Value;
          });
        }
      }
      // Busy avatars are removed too, except the one already on the request, which stays in the
      // list.
      normalAvatarModels.RemoveAll (a => {
        return (requestModel.avatar==null || a.id.Value != requestModel.avatar.id.Value) && a.IsBusy;
      });
    }
    return normalAvatarModels; 
  }
	/// <summary>
	/// Get the animation request according to the score evaluation.
	/// </summary>
	AnimationRequest GetAvatarAnimetionRequest(int reasonable)
	{
    if(reasonable>=ReasonableBest){
      return AnimationRequest.Avatar.Skillful();
    }else if(reasonable>=ReasonableBetter){
      return AnimationRequest.Avatar.Idle();
    }
    return AnimationRequest.Avatar.Unskillful();
	}

	void AssignOBAvatar()
	{
		// Cost shown in the crystal dialog and later passed to applyMethod once the OB assign
		// succeeds.
		int needCrystal = EvtBusiness.Current.setting.crystalForOb;
		string butlerMsg=Localization.Get ("BusinessAppointmentView.OB.ButlerMessage");
    var dialog = ButlerUseCrystalWindow.GenerateYesNo (needCrystal, butlerMsg);
    dialog.onUseCrystal = delegate(System.Action<int, UnityEngine.Vector3> applyMethod) {
      // Uses Unity's overloaded null check, so nothing runs if the view was destroyed while the
      // dialog was open.
      if (this != null && applyMethod != null) {
        // Every path that locks here also unlocks, on success and on conflict alike; a missing
        // unlock would leave the whole UI locked.
        SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);
        IngameController.Instance.BusinessAssignOB (this.business, this.requestModel)
        .Done( _ => 
        {
          SingletonBehaviour<UIManager>.Instance.Unlock ();
          if (this.onAppointment != null) 
          {
            this.onAppointment ();
          }
          if (this.navigation != null)
          {
            this.navigation.BaseUI.Close ();
          }

          // ob cutin start.
          var cutin=SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinOb");
          cutin.Initialize(CutinType.AssignOB,requestModel.Avatar);
          // The local assignment waits until the cutin closes. It reads requestModel.Avatar at
          // that moment and unassigns no previous avatar.
          cutin.onWindowClose=delegate {
            // call execute assign when ob cutin end.
            ExecuteAssign(requestModel.Avatar, null);
          };

          // Runs last, after navigation has closed and the cutin has opened.
          applyMethod (needCrystal, Vector3.zero);
        })
        .Conflict ((string msg) => 
          {
            SingletonBehaviour<UIManager>.Instance.Unlock ();
            // On conflict the crystal dialog closes before the butler message appears, and
            // applyMethod is never called.
            dialog.Close ();
            this.OpenButlerConflictDialog (msg);
          }
        ).AddTo (this);
      }
    };
	}

  void ChangeBusiness()
  {
    var confirmMessage = Localization.Get ("BusinessAppointmentView.ChangeBusiness.Message");
    changeConfirmWindow=ConfirmWindow.GenerateYesNo(confirmMessage,null);
    changeConfirmWindow.onOK=(c)=>
    {
      SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);

      // Captured before Destroy, so the callback unassigns the avatar that was on the request when
      // the change began.
      var before=this.requestModel.Avatar;

      this.requestModel.Destroy(
        (m) => 
        {
          SingletonBehaviour<UIManager>.Instance.Unlock ();
          // ExecuteUnassign dereferences its argument, so it is skipped when the request had no
          // avatar.
          if(before!=null){
            this.ExecuteUnassign(before);
          }
          if(this.onChangeRequest!=null){
            this.onChangeRequest(m);
          }
          this.navigation.BaseUI.Close ();
        },
        (string message) => 
        {
          SingletonBehaviour<UIManager>.Instance.Unlock ();
          this.OpenButlerConflictDialog (message);
        }
      );
    };
  }

  void AssignAvatar ()
  {
    // Mannerism avatars are never assigned: the avatar's tired comment window is shown and no
    // request is sent.
    if (this.business.manneriAvatarIds.Exists(ma=>ma==this.selectingItem.avatar.id.Value))
    {
      string comment = Localization.Get ("BusinessAppointmentView.Mannerism.AvatarComment");
      string windowMessage = Localization.Get ("BusinessAppointmentView.Mannerism.WindowComment");
      var commentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
      commentWindow.Initialize(this.selectingItem.avatar,comment,windowMessage,AnimationRequest.Avatar.Tired());
    }
    else {
      // Without a navigation nothing happens, not even the lock.
      if (this.navigation != null) {
        SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);
        IngameController.Instance.BusinessAssign (this.business, this.requestModel, this.selectingItem.avatar)
        .Done(_ =>
          {
            SingletonBehaviour<UIManager>.Instance.Unlock ();
            if (this.onAppointment != null) 
            {
              this.onAppointment ();
            }
            if (this.navigation != null)
            {
              this.navigation.BaseUI.Close ();
            }
            // Runs after the close: the chosen avatar is assigned locally, and requestModel.Avatar
            // is passed as the avatar to unassign first.
            ExecuteAssign(this.selectingItem.avatar,this.requestModel.Avatar);
          }
        )
        .Conflict ((string message) =>
          {
            SingletonBehaviour<UIManager>.Instance.Unlock ();
            this.OpenButlerConflictDialog (message);
          }
        )
        .AddTo (this);
      }
    }
  }

  void ExecuteAssign (AvatarModel candidate,AvatarModel before)
  {
    // Releases the previous avatar first. A null id becomes 0 through GetValueOrDefault.
    if (before!=null){
            BusinessManager.Instance.UnassignAvatar (before.id.GetValueOrDefault (), 0);
    }
    // Tries the manager's model for this id first, then a generated handoff butler model for
    // butlers, then the candidate itself, so AssignAvatar always receives a non-null model.
    var avatarModel = SingletonBehaviour<AvatarManager>.Instance.FindModelByID (candidate.id.GetValueOrDefault ());
    if (avatarModel == null && candidate.IsButler)
    {
      avatarModel = AvatarManager.Avatars.GenerateHandoffButlerModel();
    }
    if (avatarModel == null) {
      avatarModel = candidate;
    }
    BusinessManager.Instance.AssignAvatar (avatarModel);
  }
  void ExecuteUnassign (AvatarModel candidate)
  {
    BusinessManager.Instance.UnassignAvatar (candidate.id.GetValueOrDefault (), 0);
  }

  void CancelAvatar ()
  {
    SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);
    IngameController.Instance.BusinessUnassign (business, requestModel)
    .Done( _ =>
      {
        SingletonBehaviour<UIManager>.Instance.Unlock ();
        // Unassigns the selected row's avatar locally. UpdateView shows the cancel button only
        // when that row is the assigned avatar.
        ExecuteUnassign(selectingItem.avatar);
        if (onAppointment != null) 
        {
          onAppointment ();
        }
        if (navigation != null)
        {
          navigation.BaseUI.Close ();
        }
      }
    )
    .Conflict ((string message) =>
      {
        SingletonBehaviour<UIManager>.Instance.Unlock ();
        OpenButlerConflictDialog (message);
      }
    )
    .AddTo (this);
  }

  void OpenButlerDialogOnCancel(string message)
  {
    var yesnoDialog=AvatarConfirmWindow.GenerateYesNoAsButler(message);
    // Cancellation runs only from OK.
    yesnoDialog.onOK=e=>CancelAvatar();
  }

  /// <summary>
  /// For the owner this is the request's own obFlg; for a helper it is the obFlg of its helper
  /// entry for this request, or false when there is no such entry.
  /// </summary>
  private bool AlreadyAssignedOB ()
  {
    // 依頼者の場合
    if(requestModel.userId == business.userId){
      return requestModel.obFlg;
    }
    // 手伝いを送った人の場合
    var helper=business.myHelpers.Find(h=>h.friendBusinessRequestId==requestModel.id);
    var ret = (helper!=null && helper.obFlg);
    Debug.Log("Friend Request Check AssignedOB"+ret);
    return ret;
  }
	public void OnOBButton()
	{
		// Checked in order: no OB allowed at all, then none left, then a replacement confirmation
		// when an OB is already on the request.
		if (this.business.maxObCount <= 0) {
      AvatarConfirmWindow.GenerateOKAsButler (Localization.Get ("BusinessAppointmentView.NoneOB.Message"));
		} else if(this.business.CurrentMaxCount <= 0){
      AvatarConfirmWindow.GenerateOKAsButler (Localization.Get ("BusinessAppointmentView.EmptyOB.Message"));
		}else{
      if (!AlreadyAssignedOB())
      {
        this.AssignOBAvatar();
      }
      else
      {
        var message = Localization.Get ("BusinessAppointmentView.ConfirmationOBToOB.Message");
        var caution = Localization.Get ("BusinessAppointmentView.Attention.Message");
        var yesnoDialog = AttentionConfirmWindow.GenerateYesNo(message,caution,"AttentionSmallConfirmWindow");
        yesnoDialog.onOK = c => this.AssignOBAvatar();
      }
    }
  }

  public void OnChangeBusinessButton(){
    // An assigned OB brings up an attention dialog first; otherwise ChangeBusiness runs at once.
    if(!AlreadyAssignedOB())
    { 
      this.ChangeBusiness();
    }
    else
    {
      var message = Localization.Get ("BusinessAppointmentView.ConfirmationChangeBusinessOB.Message");
      var caution = Localization.Get ("BusinessAppointmentView.Attention.Message");
      var yesnoDialog = AttentionConfirmWindow.GenerateYesNo(message,caution,"AttentionSmallConfirmWindow");
      yesnoDialog.onOK = c => this.ChangeBusiness();
    }
  }

  public void OnAppointmentButton()
  {
    // Same pattern: an assigned OB needs confirmation before AssignAvatar.
    if(!AlreadyAssignedOB())
    {
      this.AssignAvatar();
    }
    else
    {
      var message = Localization.Get ("BusinessAppointmentView.ConfirmationOBToNormalAvatar.Message");
      var caution = Localization.Get ("BusinessAppointmentView.Attention.Message");
      var yesnoDialog = AttentionConfirmWindow.GenerateYesNo(message,caution,"AttentionSmallConfirmWindow");
      yesnoDialog.onOK = c => this.AssignAvatar();
    }
    }

  public void OnCancelButton()
  {
    // There are four paths. Completed requests always go through the butler yes/no dialog, with
    // the attention text added on a new line when an OB is assigned. Unfinished requests cancel at
    // once, or after an attention dialog when an OB is assigned.
    if (!AlreadyAssignedOB())
    {
      if (requestModel.IsCompleted)
      {
        OpenButlerDialogOnCancel(Localization.Get ("BusinessAppointmentView.ConfirmationCancel.Completed.Message"));
      }
      else
      {  
        CancelAvatar();
      }
    }
    else
    {
      if(requestModel.IsCompleted){
        var messageA =Localization.Get ("BusinessAppointmentView.ConfirmationCancel.Completed.Message");
        var messageB =Localization.Get ("BusinessAppointmentView.Attention.Message");
        var message=string.Format("{0}\n{1}",messageA,messageB);
        OpenButlerDialogOnCancel(message);
      }else{
        var message = Localization.Get ("BusinessAppointmentView.ConfirmationCancelOB.Message");
        var caution = Localization.Get ("BusinessAppointmentView.Attention.Message");
        var yesnoDialog = AttentionConfirmWindow.GenerateYesNo(message,caution,"AttentionSmallConfirmWindow");
        yesnoDialog.onOK = _ =>CancelAvatar();
      }
    }
  }

}

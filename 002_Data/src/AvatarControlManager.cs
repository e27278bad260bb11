using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniPromise;
public class AvatarControlManager : ControlManagerBase {
	/// <summary>
	/// Serialized base templates: the adult one feeds the adult field and NGUI templates, and the
	/// child one feeds both the baby and child variants.
	/// </summary>
	[SerializeField] Prefab avatarBasePrefab = null;
	[SerializeField] Prefab avatarChildBasePrefab = null;
	Prefab avatarFieldPrefab;
	Prefab avatarBabyFieldPrefab;
	Prefab avatarChildFieldPrefab;
	Prefab avatarNGUIPrefab;
	Prefab avatarBabyNGUIPrefab;
	Prefab avatarChildNGUIPrefab;
	/// <summary>
	/// Non-butler avatars whose model userId equals the current user's id.
	/// </summary>
	List<AvatarControl> controllers = new List<AvatarControl>();
	/// <summary>
	/// Butler controls, including ones converted by Handoff; GetOrCreate matches them by model
	/// reference and FindByHandoffID matches them by id.
	/// </summary>
	List<AvatarControl> butlerControllers = new List<AvatarControl>();
	/// <summary>
	/// Non-butler avatars whose model userId differs from the current user's, such as visiting
	/// neighbors and shoppers.
	/// </summary>
	List<AvatarControl> otherControllers = new List<AvatarControl>();
	/// <summary>
	/// Couple objects created by GoPraingBaby, kept so DestroyAllControls can tear them down
	/// without running their birth callback.
	/// </summary>
	List<CoupleManagementObject> coupleManagements = new List<CoupleManagementObject>();
	public List<AvatarControl> Controllers {
		get { return this.controllers; }
	}
	/// <summary>
	/// Each template is a disabled, settings-stripped copy of a base prefab built by the base
	/// class; the generic argument picks which settings component configures it.
	/// </summary>
	void Awake() {
		this.avatarFieldPrefab = GeneratePrefab<AvatarSettings> ("FieldAdult", avatarBasePrefab);
		this.avatarBabyFieldPrefab = GeneratePrefab<AvatarBabySettings> ("FieldBaby", avatarChildBasePrefab);
		this.avatarChildFieldPrefab = GeneratePrefab<AvatarChildSettings> ("FieldChild", avatarChildBasePrefab);
		this.avatarNGUIPrefab = GeneratePrefab<AvatarNGUISettings>("NGUIAdult", avatarBasePrefab);
		this.avatarBabyNGUIPrefab = GeneratePrefab<AvatarBabyNGUISettings>("NGUIBaby", avatarChildBasePrefab);
		this.avatarChildNGUIPrefab = GeneratePrefab<AvatarChildNGUISettings>("NGUIChild", avatarChildBasePrefab);
	}
	/// <summary>
	/// Adult is checked before baby, so any model that is neither gets the child template.
	/// </summary>
	Prefab GetPrefab(AvatarModel model) {
		if(model.IsAdult) return this.avatarFieldPrefab;
		if(model.IsBaby) return this.avatarBabyFieldPrefab;
		return this.avatarChildFieldPrefab;
	}
	Prefab GetUIPrefab(AvatarModel model) {
		if(model.IsAdult) return this.avatarNGUIPrefab;
		if(model.IsBaby) return this.avatarBabyNGUIPrefab;
		return this.avatarChildNGUIPrefab;
	}
	public void Clear() {
		this.DestroyAllControls();
	}
	public NGUIAvatarControl GenerateNGUIControl(AvatarModel avatar, GameObject targetParent, AtlasOption atlasOption = null) {
		// A forced-adult option overrides the model's age: a baby model with IsForceAdult still
		// gets the adult NGUI template. UI controls are not added to any list.
		bool isForceAdult = atlasOption != null && atlasOption.IsForceAdult;
		Prefab prefab = !isForceAdult ? GetUIPrefab(avatar) : this.avatarNGUIPrefab;
		var control = prefab.InstantiateTo<NGUIAvatarControl>(targetParent.transform);
		control.Initialize(avatar, atlasOption);
		return control;
	}
	public AvatarControl GenerateControl(AvatarModel model) {
		var control = this.GetOrCreate(model);
		this.Cleaning(control);
		control.gameObject.name = this.GetDefaultName(control);
		return control;
	}
	/// <summary>
	/// Reuses or creates the family head's control, names it, and sends it toward the head's wait
	/// point.
	/// </summary>
	public AvatarControl GenerateFamilyHead() {
		var control = this.GetOrCreate(AvatarManager.Instance.FamilyHead);
		this.Cleaning(control);
		control.gameObject.name = "FamilyHead";
		control.GoToTarget(AvatarManager.Instance.WaitPointForHead);
		return control;
	}
	/// <summary>
	/// The guest starts at the guest entry point, faces per SetDirection(false, true), walks to the
	/// guest wait point, and gets a name plate raised by namePlateOffset that shows the current
	/// user's family name.
	/// </summary>
	public AvatarControl GenerateGuest(AvatarModel model) {
		var control = this.GetOrCreate (model);
		this.Cleaning (control);
		control.gameObject.name = this.GetDefaultName (control);
		control.Position = AvatarManager.Instance.EnterPointForGuest;
		control.SetDirection (false, true);
		control.GoToTarget (AvatarManager.Instance.WaitPointForGuest);
		FarmRoot.Instance.Put(control);
		var namePlate = UIManager.Instance.GenerateUI<AvatarNamePlate>();
		namePlate.Initialize(control.gameObject, this.namePlateOffset, UserDecorator.FamilyName(Game.User));
		return control;
	}
	public AvatarControl GenerateVisitedNeighbor(VisitingUserModel visitor) {
		var model = visitor.Avatar;
		var control = this.GetOrCreate(model);
		this.Cleaning(control);
		control.gameObject.name = this.GetDefaultName(control);
		// Disables the visitor's 2D circle collider; CleaningVisitedNeighbor re-enables head
		// controls' colliders when they are detached.
		var collider = control.GetComponent<CircleCollider2D>();
		collider.SetEnabled(false);
		FarmRoot.Instance.Put(control);
		return control;
	}
	public AvatarControl GenerateVisitedShoppingAvatar(VisitingShopperModel shopper) {
		var model = shopper.Avatar;
		var control = this.GetOrCreate(model);
		this.Cleaning(control);
		control.gameObject.name = this.GetDefaultName(control);
		var collider = control.GetComponent<CircleCollider2D>();
		collider.SetEnabled(false);
		FarmRoot.Instance.Put(control);
		return control;
	}
	/// <summary>
	/// Parade participants are reused or created and cleaned, but not renamed or moved; only the
	/// animation set differs for foreign participants.
	/// </summary>
	public AvatarControl GenerateParadeParticipant(AvatarModel model, bool isForeign) {
		var control = this.GetOrCreate(model);
		this.Cleaning(control);
		if(isForeign){
			control.OverrideAnimation("FriendParade");
		} else {
			control.OverrideAnimation("Parade");
		}
		return control;
	}
	/// <summary>
	/// Without a handoff avatar, the butler gets a non-positive id from the current butler count (0
	/// with no butlers, -2 with two). With one, it inherits that avatar's id, so FindByHandoffID
	/// can find it later.
	/// </summary>
	public AvatarModel GenerateHandoffButlerModel(AvatarModel handoffAvatar = null) {
		var butler = DummyAvatarModelFactory.Butler();
		if(handoffAvatar == null){
			butler.id = this.butlerControllers.Count * -1;
		} else {
			butler.id = handoffAvatar.id;
		}
		return butler;
	}
	/// <summary>
	/// Searches own avatars first, then other users'; butlers are not searched.
	/// </summary>
	public AvatarControl FindByID(int avatarID) {
		var control = this.controllers.Find(c=>c.Id == avatarID);
		if(control == null) {
			control = this.FindOtherByID(avatarID);
		}
		return control;
	}
	AvatarControl FindOtherByID(int avatarID) {
		return this.otherControllers.Find(c=>c.Id == avatarID);
	}
	public AvatarControl FindByHandoffID(int handoffAvatarID) {
		return this.butlerControllers.Find(a=>a.Id == handoffAvatarID);
	}
	/// <summary>
	/// Lookup order is butlers by model reference, then other users' avatars by id when the model
	/// is foreign, then FindByID. Only if all of these miss is a control created, stored in the
	/// list matching the model, and put on the farm. Past the butler reference check, model.id must
	/// have a value, since .Value is read.
	/// </summary>
	AvatarControl GetOrCreate(AvatarModel model) {
		AvatarControl control = null;
		if(model.IsButler){
			control = this.butlerControllers.Find(c=>ReferenceEquals(c.ModelData, model));
		}
		if(control != null){
			return control;
		}
		if(model.userId != Game.User.Id) {
			control = this.otherControllers.Find(c=>c.Id == model.id.Value);
		}
		if(control != null){
			return control;
		}
		control = this.FindByID(model.id.Value);
		if(control != null) {
			return control;
		}
		control = this.CreateControl(model);
		if(model.IsButler){
			this.butlerControllers.Add(control);
		} else if ( model.userId != Game.User.Id ) {
			this.otherControllers.Add(control);
		} else {
			this.controllers.Add(control);
		}
		FarmRoot.Instance.Put(control);
		return control;
	}
	/// <summary>
	/// Builds a hidden copy of the avatar's field template under the control and strips its
	/// control, animation, colliders and animators (inactive children included), so only its parts
	/// renderer remains as a reset source.
	/// </summary>
	public AvatarPartsRenderer CreateResetResource(AvatarControl control) {
		Prefab prefab = this.GetPrefab(control.ModelData);
		GameObject obj = prefab.InstantiateTo(control.transform);
		obj.name = "ResetResource";
		obj.SetActive(false);
		GameObject.Destroy(obj.GetComponent<AvatarControl>());
		GameObject.Destroy(obj.GetComponent<AvatarAnimationControl>());
		foreach(Collider collider in obj.GetComponentsInChildren<Collider>(true)) {
			GameObject.Destroy(collider);
		}
		foreach(Collider2D collider in obj.GetComponentsInChildren<Collider2D>(true)) {
			GameObject.Destroy(collider);
		}
		foreach(Animator animator in obj.GetComponentsInChildren<Animator>(true)) {
			GameObject.Destroy(animator);
		}
		return obj.GetComponent<AvatarPartsRenderer>();
	}
	AvatarControl CreateControl(AvatarModel model) {
		Prefab prefab = this.GetPrefab(model);
		var control = prefab.InstantiateTo<AvatarControl>(transform);
		control.Initialize(model);
		return control;
	}
	string GetDefaultName(AvatarControl control) {
		var model = control.ModelData;
		var parent = model.userId != Game.User.Id ? "Neighbor" : "Home";
		// Nested ternary: a baby gives "Baby", a child gives "Child", and anything else gives an
		// empty string.
		var child = !model.IsBaby ? !model.IsChild ? string.Empty : "Child" : "Baby";
		var sex = model.gender != AvatarModel.Gender.Male ? "Female" : "Male";
		// The id is zero-padded to three digits, so a home adult male with id 7 becomes
		// "HomeMale007"; a null id adds nothing.
		var id = model.id != null ? model.id.Value.ToString("D3") : string.Empty;
		return string.Format("{0}{1}{2}{3}", parent, child, sex, id);
	}
	/// <summary>
	/// Runs before every reposition, so an avatar is not left linked to a facility or carrying
	/// visiting heads.
	/// </summary>
	void Cleaning(AvatarControl control) {
		this.CleaningTileObject(control);
		this.CleaningVisitedNeighbor(control);
	}
	void CleaningTileObject(AvatarControl control) {
		// Only decoration facilities release an avatar here; any other linked tile object means
		// the avatar is working, and moving it throws.
		if(control.TileObject is ActionDecorationFacility){
			control.TileObject.UnlinkAvatar(control, false);
		} else if(control.TileObject != null) {
			var type = control.TileObject.GetType();
			throw new System.Exception("[Error]PutToTarget: 作業中のアバターを移動させようとした - " + type.Name);
		}
	}
	void CleaningVisitedNeighbor(AvatarControl control) {
		// Each head found among the children gets its own control's collider re-enabled and is
		// detached, then neighbor coordinates are recomputed once.
		var visitedHeadAvatars = control.GetComponentsInChildren<VisitedNeighborHeadAvatar>();
		if(visitedHeadAvatars.Length <= 0){
			return;
		}
		foreach(var head in visitedHeadAvatars) {
			var collider = head.Control.GetComponent<CircleCollider2D>();
			collider.SetEnabled(true);
			AvatarManager.VisitedAvatars.Detach(head, true);
		}
		AvatarManager.VisitedAvatars.RecalculateNeighborCoordinates();
	}
	/// <summary>
	/// Removes the control from all three lists, so the caller need not know which list holds it.
	/// </summary>
	void Remove(AvatarControl control) {
		this.controllers.Remove(control);
		this.butlerControllers.Remove(control);
		this.otherControllers.Remove(control);
	}
	public void DestroyAllControls() {
		this.DestroyControls(this.controllers);
		this.DestroyControls(this.butlerControllers);
		this.DestroyControls(this.otherControllers);
		// Clearing onDestroy first stops the baby registration and unassignment from running
		// during teardown; DestroyImmediate removes the component at once.
		foreach(var management in this.coupleManagements){
			management.onDestroy = null;
			DestroyImmediate(management);
		}
		this.coupleManagements.Clear();
	}
	public void DestroyControls(List<AvatarControl> controls) {
		// Copied first because DestroyControl removes entries from this same list during the loop.
		var snapshot = controls.ToArray();
		foreach(var control in snapshot){
			this.DestroyControl(control);
		}
		controls.Clear();
	}
	/// <summary>
	/// Null is ignored. A school facility gets its own Remove before the general unlink, and the
	/// control leaves every list before its GameObject is destroyed at the end of the frame.
	/// </summary>
	public void DestroyControl(AvatarControl control) {
		if(control == null) return;
		if (control.TileObject != null) {
			if (control.TileObject is SchoolFacility)
			{
				SchoolFacility schoolFacility = control.TileObject as SchoolFacility;
				schoolFacility.Remove(control);
			}
			control.TileObject.UnlinkAvatar (control,false);
		}
		this.Remove(control);
		GameObject.Destroy(control.gameObject);
	}
	/// <summary>
	/// Turns a tracked avatar's control into a butler in place: it is re-initialized with a butler
	/// model, keeping the avatar's id when handoffId is true, and moved to the butler list. Unknown
	/// ids do nothing.
	/// </summary>
	public void Handoff(AvatarModel model, bool handoffId) {
		var control = this.FindByID (model.id.Value);
		if(control == null) {
			control = this.FindOtherByID (model.id.Value);
		}
		if(control == null) {
			return;
		}
		AvatarModel handoff = null;
		if(handoffId) {
			handoff = this.GenerateHandoffButlerModel(model);
		} else {
			handoff = this.GenerateHandoffButlerModel();
		}
		control.Initialize(handoff);
		this.Remove(control);
		this.butlerControllers.Add(control);
	}
	/// <summary>
	/// Only own avatars overlapping the new tile object are pushed out; butlers and other users'
	/// avatars are left where they are.
	/// </summary>
	public void NoticeTileObjectPut(TileObject tileObj) {
		if(tileObj == null) return;
		foreach(var control in this.controllers) {
			if(!control.IsPiledUp(tileObj)) {
				continue;
			}
			control.PushOutFromTileObject(tileObj);
		}
	}
	/// <summary>
	/// Walks the wife to the meeting place and the husband to the junction, and marks both as
	/// assigned to work. The management object's destruction registers the baby, with a birthday
	/// one second after now, and unassigns both. The baby leaves the unborn list right away,
	/// matched by id.
	/// </summary>
	public void GoPraingBaby(AvatarCouple couple, AvatarModel baby) {
		var junction = FarmRoot.FixedObjects.Junction;
		var meetingPlace = FarmRoot.FixedObjects.MeetingPlace;
		var femaleControl = GenerateControl(couple.wife);
		var maleControl = GenerateControl(couple.husband);
		femaleControl.GoToTarget(meetingPlace);
		maleControl.GoToTarget(junction, 2);
		femaleControl.Assign(false);
		couple.wife.Assign(AvatarModel.AssignType.Work, false);
		maleControl.Assign(false);
		couple.husband.Assign(AvatarModel.AssignType.Work, false);
		var managementObj = new GameObject("CoupleManagement");
		var management = managementObj.AddComponent<CoupleManagementObject>();
		this.coupleManagements.Add(management);
		management.Initialize(femaleControl, maleControl);
		management.onDestroy = delegate {
			this.coupleManagements.Remove(management);
			baby.birthday = GameTime.Now.AddSeconds(1);
			AvatarManager.Instance.RegisterNewAvatar(baby);
			femaleControl.Unassign();
			couple.wife.Unassign();
			maleControl.Unassign();
			couple.husband.Unassign();
		};
		AvatarManager.Instance.Unborns.RemoveAll(a=>a.id == baby.id);
	}
	/// <summary>
	/// Destroys every free control across all three lists, using a copy since DestroyControl edits
	/// them. It then destroys couple members still held, nulling them so they are not destroyed
	/// twice. It resolves at once.
	/// </summary>
	public Promise<UniRx.Unit> SwitchLayoutEdit() {
		var all = new List<AvatarControl>(this.controllers);
		all.AddRange(this.butlerControllers);
		all.AddRange(this.otherControllers);
		foreach(var control in all) {
			if(!this.IsFreeAvatar(control)){
				continue;
			}
			this.DestroyControl(control);
		}
		// The Unity null checks skip management objects that were already destroyed.
		foreach(var management in this.coupleManagements) {
			if(management == null) {
				continue;
			}
			if(management.gameObject == null) {
				continue;
			}
			if(management.Female != null) {
				this.DestroyControl(management.Female);
				management.Female = null;
			}
			if(management.Male != null) {
				this.DestroyControl(management.Male);
				management.Male = null;
			}
		}
		return new ResolvedPromise<Unit>(Unit.Default);
	}
	public Promise<UniRx.Unit> SwitchUserData(UserModel user) {
		return new ResolvedPromise<Unit>(Unit.Default);
	}
	/// <summary>
	/// Other users' avatars are always free; own avatars are free unless their model is busy.
	/// </summary>
	bool IsFreeAvatar(AvatarControl control) {
		if(IngameController.Instance.User.Id != control.ModelData.userId) {
			//他のユーザのアバター
			return true;
		}
		if(control.ModelData.IsBusy){
			return false;
		}
		return true;
	}
}

/*
 * Creates and tracks one field control per non-player character type, plus untracked
 * event-character and mockup controls. Awake builds the templates from serialized bases. The
 * CallAvatar overloads get or create the type's control through FindOrGenerate, then move it, set
 * its status or link it to a facility, and clear any arrival callback. ReturnAvatar sends the
 * control away and, on arrival, drops it from the dictionary and hands it to the avatar manager
 * for destruction. Clear only forgets controls; it does not destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;
public class NpcControlManager : ControlManagerBase {
	[SerializeField] Prefab npcBasePrefab = null;
	[SerializeField] Prefab hitujiBasePrefab = null;
	[SerializeField] Prefab kittyBasePrefab = null;
	Prefab npcFieldPrefab;
	Prefab hitujiFieldPrefab;
	Prefab hitujiNGUIPrefab;
	Prefab kittyFieldPrefab;
	Prefab kittyNGUIPrefab;
	/// <summary>
	/// One live control per type; FindOrGenerate fills an entry and DestroyControl empties it.
	/// </summary>
	Dictionary<DummyType, AvatarControl> npcs = new Dictionary<DummyType, AvatarControl>();
	void Awake() {
		this.npcFieldPrefab = GeneratePrefab<AvatarSettings> ("FieldNpc", npcBasePrefab);
		this.hitujiFieldPrefab = this.GeneratePrefab<AvatarSettings>("FieldHituji", this.hitujiBasePrefab);
		this.hitujiNGUIPrefab = this.GeneratePrefab<AvatarNGUISettings>("NGUIHituji", this.hitujiBasePrefab);
		this.kittyFieldPrefab = this.GeneratePrefab<AvatarSettings>("FieldKitty", this.kittyBasePrefab);
		this.kittyNGUIPrefab = this.GeneratePrefab<AvatarNGUISettings>("NGUIKitty", this.kittyBasePrefab);
	}
	public void Clear() {
		this.npcs.Clear();
	}
	/// <summary>
	/// Maps each type to a fresh model from the factory; unlisted types return null.
	/// </summary>
	public static AvatarModel Model(DummyType npc){
		switch (npc) {
		    case DummyType.Butler:
			    return DummyAvatarModelFactory.Butler ();
		    case DummyType.Maid:
			    return DummyAvatarModelFactory.Maid ();
		    case DummyType.PhysicalTeacher:
			    return DummyAvatarModelFactory.PhysicalTeacher();
		    case DummyType.CharmTeacher:
			    return DummyAvatarModelFactory.CharmTeacher();
		    case DummyType.BrainTeacher:
			    return DummyAvatarModelFactory.BrainTeacher();
		    case DummyType.AlmightyTeacher:
			    return DummyAvatarModelFactory.AlmightyTeacher();
		    case DummyType.Knight:
			    return DummyAvatarModelFactory.Knight();
		    case DummyType.Minister:
			    return DummyAvatarModelFactory.Minister();
		    case DummyType.Princess:
			    return DummyAvatarModelFactory.Princess();
		    case DummyType.Prince:
			    return DummyAvatarModelFactory.Prince();
		    case DummyType.Prince2:
			    return DummyAvatarModelFactory.Prince2();
		    case DummyType.Queen:
			    return DummyAvatarModelFactory.Queen();
		    case DummyType.King:
			    return DummyAvatarModelFactory.King();
		}
		return null;
	}
	/// <summary>
	/// With immediate set, the control is placed at the target at once; otherwise it walks there.
	/// Either way it is linked to the facility, and any earlier arrival callback is cleared.
	/// </summary>
	public AvatarControl CallAvatar(DummyType npc, FacilityBase target, bool immediate = false, Vector3? startAt = null)
	{
		var control = this.FindOrGenerate(npc, startAt);
		if(immediate){
			control.PutToTarget(target);
		} else {
			control.GoToTarget(target);
		}
		control.TileObject = target;
		control.onArrivedTarget = null;
		return control;
	}
	/// <summary>
	/// Same as the facility overload, but the target is a point and the linked tile object is left
	/// unchanged.
	/// </summary>
	public AvatarControl CallAvatar(DummyType npc, Vector3 target, bool immediate = false, Vector3? startAt = null) {
		var control = this.FindOrGenerate(npc, startAt);
		if(immediate) {
			control.PutToTarget(target);
		} else {
			control.GoToTarget(target);
		}
		control.onArrivedTarget = null;
		return control;
	}
	/// <summary>
	/// Sets a status instead of moving; the facility link changes only when one is given.
	/// </summary>
	public AvatarControl CallAvatar(DummyType npc, ComStatus comStatus, Vector3? startAt = null, FacilityBase linkFacility = null)
	{
		var control = this.FindOrGenerate(npc, startAt);
		control.SetComStatus(comStatus);
		if (linkFacility != null)
			control.TileObject = linkFacility;
		control.onArrivedTarget = null;
		return control;
	}
	/// <summary>
	/// Builds a new untracked control on every call; it returns null when no event template
	/// matches.
	/// </summary>
	public AvatarControl CallCollaborationButler(EvtCollaboration.Category category) {
		Prefab prefab = this.GetCollaborationFieldPrefab(category);
		if(prefab == null){
			return null;
		}
		var control = Util.InstantiateTo<AvatarControl>(gameObject, prefab);
		control.InitializeCollaborationButler();
		FarmRoot.Instance.Put(control);
		return control;
	}
	public NGUIAvatarControl CallNGUICollaborationButler(EvtCollaboration.Category category, GameObject targetParent, int depth = 0) {
		Prefab prefab = this.GetCollaborationNGUIPrefab(category);
		if(prefab == null){
			return null;
		}
		var control = Util.InstantiateTo<NGUIAvatarControl>(targetParent, prefab);
		control.InitializeCollaborationButler();
		return control;
	}
	/// <summary>
	/// The choice reads the running event's category from Game.Evt, not the argument.
	/// </summary>
	Prefab GetCollaborationFieldPrefab(EvtCollaboration.Category category) {
		if(Game.Evt.collaboration.category == EvtCollaboration.Category.DocomoHituji){
			return this.hitujiFieldPrefab;
		} else if(Game.Evt.collaboration.category == EvtCollaboration.Category.SanrioKitty) {
			return this.kittyFieldPrefab;
		}
		return null;
	}
	Prefab GetCollaborationNGUIPrefab(EvtCollaboration.Category category) {
		if(Game.Evt.collaboration.category == EvtCollaboration.Category.DocomoHituji){
			return this.hitujiNGUIPrefab;
		} else if(Game.Evt.collaboration.category == EvtCollaboration.Category.SanrioKitty) {
			return this.kittyNGUIPrefab;
		}
		return null;
	}
	/// <summary>
	/// An existing control is returned as is, and startAt is ignored. Otherwise a control is
	/// instantiated from the template, placed at startAt or the farm entrance, and registered;
	/// teacher types also get their animation and a TeacherControl.
	/// </summary>
	AvatarControl FindOrGenerate(DummyType npc, Vector3? startAt = null) {
		if(this.npcs.ContainsKey(npc)){
			return this.npcs[npc];
		}
		AvatarControl control = this.npcFieldPrefab.InstantiateTo<AvatarControl>(gameObject.transform);
		control.Initialize(Model(npc));
		FarmRoot.Instance.Put(control);
		control.gameObject.name = npc.ToString();
		if(startAt != null) {
			control.Position = startAt.Value;
		} else {
			control.Position = FarmRoot.FixedObjects.FarmEntrance;
		}
		this.npcs.Add(npc, control);
		if(this.IsTeacher(npc)) {
			control.OverrideAnimation(this.GetTeacherAnimationName(npc));
			control.gameObject.AddComponent<TeacherControl>();
		}
		return control;
	}
	public AvatarControl Find(DummyType npc) {
		if(this.npcs.ContainsKey(npc)){
			return this.npcs[npc];
		}
		return null;
	}
	/// <summary>
	/// Non-teacher types fall back to the almighty teacher animation name.
	/// </summary>
	public string GetTeacherAnimationName(DummyType npc) {
		switch (npc) {
			case DummyType.AlmightyTeacher:
				return "AlmightyTeacher";
			case DummyType.BrainTeacher:
				return "BrainTeacher";
			case DummyType.CharmTeacher:
				return "CharmTeacher";
			case DummyType.PhysicalTeacher:
				return "PhysicalTeacher";
		}
		return "AlmightyTeacher";
	}
	/// <summary>
	/// Untracked types do nothing. The control walks to returnAt and is unlinked; on arrival it
	/// runs onReturned and then destroys the control and its entry.
	/// </summary>
	public void ReturnAvatar(DummyType npc, Vector3 returnAt, Action<AvatarControl> onReturned = null){
		if(this.npcs.ContainsKey(npc)){
			var control = this.npcs[npc];
			control.GoToTarget(returnAt);
			control.TileObject = null;
			control.onArrivedTarget = (c)=>{
				if(onReturned != null){
					onReturned(control);
				}
				this.DestroyControl(npc);
			};
		}
	}
	/// <summary>
	/// Like the point overload, but the exit is driven by a status; cleanup waits until the control
	/// reports arrival.
	/// </summary>
	public void ReturnAvatar(DummyType npc, ComStatus comStatus, Action<AvatarControl> onReturned = null) {
		if(this.npcs.ContainsKey(npc)){
			var control = this.npcs[npc];
			control.SetComStatus(comStatus);
			control.TileObject = null;
			control.onArrivedTarget = (c)=>{
				if(onReturned != null){
					onReturned(control);
				}
				this.DestroyControl(npc);
			};
		}
	}
	/// <summary>
	/// Mockups are untracked and not put on the farm; the collider is removed, and the control
	/// disables itself once ready.
	/// </summary>
	public AvatarControl GenerateMockup(DummyType npc) {
		AvatarControl control = this.npcFieldPrefab.InstantiateTo<AvatarControl>(gameObject.transform);
		control.Initialize(Model(npc));
		control.gameObject.name = "Mockup" + npc.ToString();
		control.onReady = ()=>{
			control.enabled = false;
		} ;
		Destroy(control.gameObject.GetComponent<CircleCollider2D>());
		return control;
	}
	/// <summary>
	/// The dictionary indexer throws for an untracked type. The entry is removed before the control
	/// is destroyed.
	/// </summary>
	public void DestroyControl(DummyType npc) {
		var control = this.npcs[npc];
		this.npcs.Remove(npc);
		AvatarManager.Avatars.DestroyControl(control);
	}
	bool IsTeacher(DummyType npc) {
		switch (npc) {
			case DummyType.PhysicalTeacher:
			case DummyType.CharmTeacher:
			case DummyType.BrainTeacher:
			case DummyType.AlmightyTeacher:
				return true;
		}
		return false;
	}
	/// <summary>
	/// Keys are copied because DestroyControl removes dictionary entries during the loop.
	/// </summary>
	public Promise<UniRx.Unit> SwitchLayoutEdit() {
		var list = new List<DummyType>(this.npcs.Keys);
		foreach(var type in list){
			if(!this.IsFreeNpc(type)){
				continue;
			}
			this.DestroyControl(type);
		}
		return new ResolvedPromise<Unit>(Unit.Default);
	}
	public Promise<UniRx.Unit> SwitchUserData(UserModel user) {
		return new ResolvedPromise<Unit>(Unit.Default);
	}
	/// <summary>
	/// Maid and parade types always stay, tutors are free only when the nursery has no tutor, and
	/// every other type is free.
	/// </summary>
	bool IsFreeNpc(DummyType type) {
		if (type == DummyType.Maid) {
			return false;
		}
		if(DummyAvatarModel.IsTutor(type)){
			return !FacilityManager.Instance.Nursery.ExistTutor;
		}
		if(DummyAvatarModel.IsParade(type)){
			return false;
		}
		return true;
	}
}

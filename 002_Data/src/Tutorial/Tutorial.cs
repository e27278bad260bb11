/*
 * Runs the main tutorial: a Scenario walks serialized scenes by index, each Scene groups its steps
 * into StepGroups, and each Step exposes its row's settings and shows its popup and field butler.
 * Consecutive steps that both show Butler popups merge into one StepGroup, which takes its
 * settings from its first step and shows all merged messages in order. TutorialEventMediator
 * broadcasts tutorial enter and exit as SendMessage calls carrying an Event. SupplementalTutorial
 * loads its pages, presents its window and records completion on the user.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Relays an animation-end notification to whatever callback is assigned; OnAnimationEnd does
/// nothing while AnimationEnd is null.
/// </summary>
public class TutorialAnimation : MonoBehaviour
{
	private System.Action animationEnd;
	public System.Action AnimationEnd { get { return animationEnd; } set { animationEnd = value; } }

	public void OnAnimationEnd(){
		if( animationEnd != null ){
			animationEnd();
		}
	}
}

namespace Tutorial
{
	public class Event
	{
		public Scene scene;
		public StepGroup stepGroup;
		
		public Event(Scene scene, StepGroup stepGroup)
		{
			this.scene = scene;
			this.stepGroup = stepGroup;
		}
	}
}

public class TutorialEventMediator : MonoBehaviour
{
	public void EnterTutorial(Tutorial.Scene scene, Tutorial.StepGroup stepGroup)
	{
		// SendMessage calls OnEnterTutorial on every component of this GameObject that has it;
		// DontRequireReceiver keeps it from logging an error when none does.
		gameObject.SendMessage("OnEnterTutorial", new Tutorial.Event(scene, stepGroup), SendMessageOptions.DontRequireReceiver);
	}

	public void ExitTutorial(Tutorial.Scene scene, Tutorial.StepGroup stepGroup)
	{
		gameObject.SendMessage("OnExitTutorial", new Tutorial.Event(scene, stepGroup), SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// チュートリアル専用にフィールドに作成するオブジェクト
/// </summary>
public class TutorialFieldTarget : FieldObject
{
}

namespace Tutorial
{
	public class Scenario
	{
		[SerializeField][ReadOnly]
		private Tutorial.Data.Scenario data;
		private List<Scene> scenes;
		private int currentIndex;

		public Scenario(Tutorial.Data.Scenario data, TutorialStates status)
		{
			this.data = data;
			scenes = new List<Scene>();
			// Resume point is the first scene whose status equals the saved status, or -1 when
			// none matches; the scenes list below is built in data order so this index lines up
			// with it.
			currentIndex = data.scenes.FindIndex(s => s.status == status);

			foreach( var scene in this.data.scenes ){
				scenes.Add( new Scene(scene) );
			}
		}
		
		/// <summary>
		/// Valid only while IsFinished is false; after NextScene moves past the last scene the
		/// index is out of range.
		/// </summary>
		public Scene CurrentScene { get { return scenes[currentIndex]; } }
		
		public bool IsFinished{ get { return scenes.Count <= currentIndex; } }
		
		public void NextScene()
		{
			currentIndex++;
		}
	}

	public class Scene
	{
		[SerializeField][ReadOnly]
		private Tutorial.Data.Scene data;
		private List<StepGroup> stepGroups;
		private int currentIndex;

		public Scene(Tutorial.Data.Scene data)
		{
			this.data = data;
			stepGroups = new List<StepGroup>();
			currentIndex = 0;

			FormStepGroup();
		}
		
		public string Title{ get { return data.title; } }
		public TutorialStates Status{ get { return data.status; } }
		
		public StepGroup CurrentStepGroup{ get { return stepGroups[currentIndex]; } }
		public bool IsFinished{ get { return stepGroups.Count <= currentIndex; } }

		/// <summary>
		/// Walks the steps in order, keeping a run and closing it into a StepGroup whenever the
		/// next step cannot join the run's last step. Example: A, B, C show Butler popups and D
		/// does not; B and C join, D fails IsSameGroup(C, D), so the groups are [A, B, C] and [D].
		/// </summary>
		private void FormStepGroup()
		{
			var steps = new List<Step>();

			for( var i=0; i < data.steps.Count; i++ ){
				var step = new Step(data.steps[i]);
				if( steps.IsEmpty() ){
					steps.Add(step);
				}
				else{
					var formStep = steps[steps.Count-1];
					if( IsSameGroup(formStep, step) ){
						steps.Add(step);
					}
					else{
						// StepGroup copies the list, so clearing steps right after does not empty
						// the group just added.
						stepGroups.Add(new StepGroup(steps));
						steps.Clear();
						steps.Add(step);
					}
				}
			}
			
			// Adds the last run, which the loop never closes; with no steps at all the scene has
			// zero groups and IsFinished is true at once.
			if( !steps.IsEmpty() ){
				stepGroups.Add(new StepGroup(steps));
			}
		}

		/// <summary>
		/// Two steps merge only when both show a popup and both popups are Butler; an Animation or
		/// Slidable popup always gets a group of its own.
		/// </summary>
		private bool IsSameGroup(Step step1, Step step2)
		{
			// 強調しないタイプであれば
			if (step1.IsShowPopup == false) {
				return false;
			}
			if (step2.IsShowPopup == false) {
				return false;
			}

			// ポップアップのタイプが違えば
			if (step1.Popup.type != Popup.Type.Butler) {
				return false;
			}
			if (step2.Popup.type != Popup.Type.Butler) {
				return false;
			}
			return true;
		}
		
		public void NextStepGroup()
		{
			currentIndex++;
		}
	}

	public class Step
	{
		[SerializeField][ReadOnly]
		private Tutorial.Data.Step data;
		/// <summary>
		/// Kept so HideFieldButler can close and destroy what ShowFieldButler made; null means this
		/// step shows no butler.
		/// </summary>
		private AvatarControl tutorialButler;
		private AvatarTalkPopup talkPopup;

		public Step(Tutorial.Data.Step data)
		{
			this.data = data;
		}

		public string Topic{ get { return data.topic; } }
		public bool IsNextOnComplete{ get { return data.nextOnComplete; } }
		public bool IsShowPopup{ get { return data.showPopup; } }
		public Popup Popup{ get { return data.popup; } }
		public Target Target{ get { return data.target; } }
		public bool IsShowFieldButler{ get { return data.showFieldButler; } }
		public FieldButler FieldButler{ get { return data.fieldButler; } }
		public bool IsUnlockTarget { get { return data.unlockTarget; } }
		public bool IsShowIndicator{ get { return data.showIndicator; } }
		public Indicator.LabelType LabelType{ get { return data.labelType; } }
		public bool CameraFocusForce{ get { return data.cameraFocusForce; } }
		public Vector2 CameraOffset { get { return data.cameraOffset; } }
		public bool CameraFixZoom { get { return data.cameraFixZoom; } }
		public float CameraFixZoomSize { get { return data.cameraFixZoomSize; } }
		public string EventTag { get { return data.eventTag; } }

		public bool IsIngameRequired { get { return this.Target.type != Tutorial.Target.Type.None; } }
		
		public bool IsShopUseable
		{
			// True only for these three exact, case-sensitive event tags.
			get{ return EventTag == "BuyChicken" || EventTag == "BuyBakery" || EventTag == "BuyFeedMill"; }
		}
		
		/// <summary>
		/// Unlike StepGroup.ShowPopup, the butler window gets only this step's description and no
		/// animation type list.
		/// </summary>
		public void ShowPopup()
		{
			if (this.Popup.type == Tutorial.Popup.Type.Butler) {
				var list = new List<string>();
				list.Add(this.Popup.description);
				
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerMessageWindow>();
				window.Initialize(list, null);
			}
			else if( this.Popup.type == Tutorial.Popup.Type.Animation ){
				var db = SharedDB.Find<TutorialAssetDB>();
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TutorialAnimationWindow>();
				Debug.Log(this.Popup.asset);
				window.Initialize(this.Popup.description, db.FindAnimation(this.Popup.asset) );
			}
            else if (this.Popup.type == Tutorial.Popup.Type.Slidable)
            {
				var db = SharedDB.Find<TutorialAssetDB>();
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SlidableWindow>();
				Debug.Log(this.Popup.asset);
				window.Initialize(this.Popup.description, db.FindSlide(this.Popup.asset) );
            }
		}
		
		public void ShowFieldButler()
		{
			// 既にいたら何もしない
			if( tutorialButler != null ){
				return;
			}

			// Placed where FieldButler.GetPosition resolves against this step's Target: beside the
			// facility by half its grid width for Facility, offset from the ground point for UV,
			// and the offset taken as an absolute position for None or FieldObject.
			tutorialButler = AvatarManager.NpcAvatars.GenerateMockup(DummyType.Butler);
			SingletonBehaviour<FarmRoot>.Instance.Put(tutorialButler);
			tutorialButler.transform.position = this.FieldButler.GetPosition(this.Target);
			tutorialButler.ChangeLayerByAttribute();
			
			talkPopup = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarTalkPopup>();
			talkPopup.Initialize(tutorialButler, FieldButler.message, false);
			if (FieldButler.position == Tutorial.FieldButler.ButlerPostion.Left) {
				talkPopup.Reverse();
				tutorialButler.SetBack();
			}
		}
		
		public void HideFieldButler()
		{
			if( tutorialButler == null ){
				return;
			}
			
			// Closes the popup before destroying the avatar it was initialized with, then clears
			// both fields so a later ShowFieldButler builds a fresh pair.
			talkPopup.Close();
			UnityEngine.Object.Destroy(tutorialButler.gameObject);
			
			talkPopup = null;
			tutorialButler = null;
		}
	}

	/// <summary>
	/// ステップをまとめて1ステップとして扱うクラス
	/// </summary>
	public class StepGroup
	{
		/// <summary>
		/// MainStep reads index 0, so the list needs at least one step; Scene.FormStepGroup builds
		/// groups only from non-empty runs.
		/// </summary>
		private List<Step> steps;
		
		public StepGroup(List<Step> steps)
		{
			this.steps = new List<Step>(steps);
		}
		
		/// <summary>
		/// The first step sets every shared setting of the group: popup type, target, camera,
		/// butler and flags. The other merged steps add only their popup text, animation type and
		/// event tag.
		/// </summary>
		private Step MainStep{ get { return steps[0]; } }
		
		public Popup Popup{ get { return MainStep.Popup; } }
		public Target Target{ get { return MainStep.Target; } }
		public FieldButler FieldButler{ get { return MainStep.FieldButler; } }
		public Vector2 CameraOffset { get { return MainStep.CameraOffset; } }
		public Indicator.LabelType LabelType { get { return MainStep.LabelType; } }
		public float CameraFixZoomSize { get { return MainStep.CameraFixZoomSize; } }
		
		public string Topic { get { return MainStep.Topic; } }

		public string EventTag
		{
			get
			{
				// Takes the last step with a non-null tag, so in a merged group the latest tagged
				// step wins; e.g. tags null, "A", "B" give "B". At least one step must carry a
				// tag, since FindLast yields null otherwise.
				return steps.FindLast(step => step.EventTag != null).EventTag;
			}
		}
		
		public bool IsShowPopup{ get { return MainStep.IsShowPopup; } }
		public bool IsUnlockTarget{ get { return MainStep.IsUnlockTarget; } }
		public bool IsShowFieldButler{ get { return MainStep.IsShowFieldButler; } }
		public bool IsNextOnComplete{ get { return MainStep.IsNextOnComplete; } }
		public bool IsShowIndicator{ get { return MainStep.IsShowIndicator; } }
		public bool CameraFocusForce{ get { return MainStep.CameraFocusForce; } }
		public bool CameraFixZoom { get { return MainStep.CameraFixZoom; } }
		public bool IsIngameRequired { get { return MainStep.IsIngameRequired; } }
		public bool IsShopUseable { get { return MainStep.IsShopUseable; } }
		
		/// <summary>
		/// Gathers every step's description and animation type name into two lists that match index
		/// for index, so a merged Butler group shows all its messages in one window. Animation and
		/// Slidable groups hold a single step, so only the first step's description and asset are
		/// used.
		/// </summary>
		public void ShowPopup()
		{
			var list = new List<string>();
			var types = new List<string>();

			foreach( var step in steps ){
				list.Add( step.Popup.description );
				types.Add( step.Popup.animationType.ToString() );
			}

			if (this.Popup.type == Tutorial.Popup.Type.Butler) {
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerMessageWindow>();
				window.Initialize(list, types);
			}
			else if( this.Popup.type == Tutorial.Popup.Type.Animation ){
				var db = SharedDB.Find<TutorialAssetDB>();
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TutorialAnimationWindow>();
				window.Initialize(this.Popup.description, db.FindAnimation(this.Popup.asset) );
			}
			else if( this.Popup.type == Tutorial.Popup.Type.Slidable ){
				var db = SharedDB.Find<TutorialAssetDB>();
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SlidableWindow>();
				window.Initialize(this.Popup.description, db.FindSlide(this.Popup.asset) );
			}
		}
		
		/// <summary>
		/// The butler reference lives on the first step, so hiding works only through this same
		/// group or that step.
		/// </summary>
		public void ShowFieldButler()
		{
			MainStep.ShowFieldButler();
		}
		
		public void HideFieldButler()
		{
			MainStep.HideFieldButler();
		}
	}
}

[Serializable]
public class SupplementalTutorial
{
	public SupplementalTutorialModel.Categories category;
	public string asset;
	public string title;
	public int sortPriority;

	/// <summary>
	/// Null until Complete runs or a caller sets Model; IsIncompleted reads only this.
	/// </summary>
	private SupplementalTutorialModel model;
	private Action onCompleted;
	private BindAsset bindAsset;

	public string assetPath
	{
		// e.g. asset "Farm" gives "Prefabs/Tutorial/Supplement/Farm".
		get { return string.Format("Prefabs/Tutorial/Supplement/{0}", this.asset); }
	}

	public void LoadAsset()
	{
		// bindAsset is set only inside the loader callback, so AssetIsReady stays false and
		// FindPage returns null until that callback has run.
		SingletonBehaviour<AssetBundleLoader>.Instance.Load<BindAsset>(this.assetPath, (bindAsset) => {
			this.bindAsset = bindAsset;
		}, null);
	}

	public void UnloadAsset()
	{
		if (bindAsset == null) { return; }
		SingletonBehaviour<AssetBundleLoader>.Instance.Unload(bindAsset);
		this.bindAsset = null;
	}

	public bool AssetIsReady
	{
		get { return bindAsset != null; }
	}

	public GameObject FindPage(string name)
	{
		if (!AssetIsReady) { return null; }
		var emptyText = string.Format("AssetBundleのBindTutorialを実行してください - 「{0}」({1})", this.title, this.asset);
		return BindAssetUtil.GetAsset(bindAsset, name, emptyText) as GameObject;
	}

	public Action OnCompleted
	{
		set { onCompleted = value; }
	}

	public SupplementalTutorialModel Model
	{
		get { return model; }
		set { model = value; }
	}

	public bool IsIncompleted
	{
		get { return model == null; }
	}

	#region Tutorial Controller

	/// <summary>
	/// Opens the window only for an incompleted tutorial and hooks Complete to it; the return value
	/// tells the caller whether the window was shown.
	/// </summary>
	public bool EnterTutorial()
	{
		if (IsIncompleted) {
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SupplementTutorialWindow>("SupplementTutorialWindow", null);
			window.Initialize(this);
			window.onComplete = Complete;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 完了状態等に関係なく表示するメソッド
	/// </summary>
	public void ShowOnly()
	{
		// No onComplete is hooked here, so viewing this way records no completion.
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SupplementTutorialWindow>("SupplementTutorialWindow", null);
		window.Initialize(this);
	}

	/// <summary>
	/// Records completion three ways: a new model added to the user's list, this.Model (which makes
	/// IsIncompleted false), and SupplementalTutorialModel.Complete for the category. Only then
	/// does it run onCompleted. Calling it again adds another model for the same category.
	/// </summary>
	public void Complete()
	{
		// モデル作成
		var model = new SupplementalTutorialModel();
		model.category = this.category;
		Game.User.supplementalTutorials.Add(model);
		this.Model = model;
		SupplementalTutorialModel.Complete(this.category);
		// 完了したときにすること
		if (this.onCompleted != null) { this.onCompleted(); }
	}

	#endregion
}

[Serializable]
public class SupplementalTutorialActionDefaultParams
{
	public SupplementalTutorialModel.Categories category;
	public SupplementalTutorialModel.ActionCategory actionCategory;
	public GridUV moveToPosition;
}

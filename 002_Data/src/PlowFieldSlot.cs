/*
 * A field slot that shows a crop growing through staged sprites and adds the field's tap, sound,
 * effect and tutorial behaviour on top of FacilitySlot. The recipe item's keyword picks the crop's
 * sprite set, and UpdateView picks a stage from the counter's progress; each lifecycle hook
 * refreshes the view and the orders. Tapping a finished field opens the sickle menu. During the
 * FieldCollect tutorial step, the slot waits for the server to accept the planting and then
 * shortens the timer.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Model;

public class PlowFieldSlot : FacilitySlot
    {
			
			
			[SerializeField]
			private GameObject[] deepObjects;
			
			[SerializeField]
			private GameObject[] middleObjects;

			[SerializeField]
			SpriteRenderer viewRenderer;
			[SerializeField]
			SpriteRenderer completeViewRenderer;
			[SerializeField]
			private PlowFieldSlotResource resource;
			private PlowFieldSlotResource.PlowFieldSlotSprites slotSprites;
			private GameObject effHarvest = null;
			/// <summary>
			/// The value -99 matches no stage, so the first UpdateView always applies its sprites.
			/// </summary>
			private int currentViewIndex = -99;

			/// <summary>
			/// Set to false by each Utilize call and back to true only when the server accepts it
			/// in OnUtilizeSuccess; the tutorial coroutine waits on it.
			/// </summary>
			bool isUtilizeSuccess = true;

			private SickleDialog sickleDialog;

			public override void Initialize (UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel)
			{

					base.Initialize (facility, facilitySlotModel);
					InitializeLocalZOrder ();

					// The harvest effect is created once under the finished-crop renderer, even
					// when Initialize runs again.
					if (effHarvest == null) {
							effHarvest = Util.InstantiateTo (completeViewRenderer.gameObject, SharedPrefab.Find ("EffectHarvest"));
					}

					if (IsUtilizing || IsCompleted) {
							MstItemRecipe recipe = this.slotModel.MstItemRecipe;
							if (recipe != null) {
									this.SetViewSprite (recipe.MstItem);
							}
					}

					if (IsUtilizing) {
							// A growing crop schedules the facility notification for the slot's
							// end time.
							PlowFieldFacility pff = facility as PlowFieldFacility;
							pff.SetNotification (this.slotModel.endAt);
					}
					UpdateView ();
			}

			void Start ()
			{
					UpdateOrders ();
			}

			public override void OnTap (bool isHome)
			{
					base.OnTap (isHome);

					// ホームでない場合
					if (!isHome) {
							return;
					}

					if (IsCompleted) {
							// 刈り取り可能な場合
							this.OpenSickleMenu ();
							
					}
			}

			public override void Utilize (MstItemRecipe mstItemRecipe, AvatarModel avatarModel, bool allowAlchemize, System.Action onSuccess = null, System.Action onCancel = null, System.Action onAlchemizeExecute = null)
			{
					// Cleared before the base checks run, so it stays false if the call is
					// cancelled.
					isUtilizeSuccess = false;
					base.Utilize (mstItemRecipe, avatarModel, allowAlchemize, onSuccess, onCancel, onAlchemizeExecute);
			}

			protected override void OnUtilize (MstItemRecipe mstItemRecipe, AvatarModel avatarModel)
			{
					base.OnUtilize (mstItemRecipe, avatarModel);
					SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_farm_seed", 0);
					Util.InstantiateTo (this.gameObject, SharedPrefab.Find("EffectSeed"));
					this.SetViewSprite (mstItemRecipe.MstItem);
					UpdateView ();
					UpdateOrders ();

					SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
			}

			protected override void OnUtilizeSuccess ()
			{
					isUtilizeSuccess = true;
					RecipeStorage.UpdateRecord (SlotModel.MstItemRecipe);

					base.OnUtilizeSuccess ();
			}

			protected override void OnProgress ()
			{
					base.OnProgress ();
					UpdateView ();
					UpdateOrders ();
			}

			protected override void OnComplete ()
			{
					base.OnComplete ();
					UpdateView ();
					UpdateOrders ();
			}

			protected override void OnCompleteSuccess ()
			{
					base.OnCompleteSuccess ();
					UpdateView ();
					UpdateOrders ();
			}

			protected override void OnCollecte ()
			{
					base.OnCollecte ();
					SingletonBehaviour<SoundManager>.Instance.PlaySound ("se_farm_reap", 0);
					// The reaping effect uses the harvest-stage sprite of the crop just collected.
					var eff = Util.InstantiateTo<ReapWheatEffect> (this.gameObject, SharedPrefab.Find ("ReapWheat"));
					eff.Initialize (slotSprites.SpriteAtIndex (3));
					UpdateView ();
					UpdateOrders ();

					if (SingletonBehaviour<TutorialManager>.Instance.InTutorial && SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag == "FieldCollect")
					{
							SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
							
							// The facility's collider is disabled so the field can't be tapped
							// again during this tutorial step.
							Facility.GetComponent<Collider2D>().SetEnabled(false, null);
					}
			}
			/// <summary>
			/// 時短
			/// </summary>
			public override void OnChopTime (int needCrystal, System.Action<int, Vector3> applyMethod)
			{
					PlowFieldFacility pff = facility as PlowFieldFacility;
					pff.CancelNotification ();
					base.OnChopTime (needCrystal, applyMethod);
			}
	
			void UpdateView ()
			{
				int index = -1;
				// ステージインデックスを更新
				if (this.IsCompleted || this.IsUpdating) {
					index = 3; //　収穫
				} else if (this.IsUtilizing) {
					float count = counter.ProgressRate ();
					if (count >= 1.0f) {
						index = 2; // 成長後
					} else {
						index = (int)(3f * count); // 成長する
					}
				}
		
				// 表示を更新
				if (currentViewIndex != index) {
					if (index == -1) {
						this.viewRenderer.gameObject.SetActive (false);
						this.completeViewRenderer.gameObject.SetActive (false);
					} else if (index == 3) {
						this.completeViewRenderer.sprite = this.slotSprites.SpriteAtIndex (index);
						this.viewRenderer.gameObject.SetActive (false);
						this.completeViewRenderer.gameObject.SetActive (true);
					} else {
						this.viewRenderer.sprite = this.slotSprites.SpriteAtIndex (index);
						this.viewRenderer.gameObject.SetActive (true);
						this.completeViewRenderer.gameObject.SetActive (false);
					}
			
					currentViewIndex = index;
				}
			}

			void SetViewSprite (MstItem item)
			{
					this.slotSprites = this.resource.Find (item.Keyword);
			}

			/// <summary>
			/// 刈り取り可能な時に、刈り取り処理をできるメニューを表示
			/// </summary>
			public void OpenSickleMenu ()
			{
					sickleDialog = SickleDialog.Generate (gameObject, facility.ToolTipPosition ());
			}

			private void InitializeLocalZOrder()
			{
					AddZOrder(deepObjects,0f);
					AddZOrder(middleObjects,-50f);
			}

			/// <summary>
			/// Shifts each object's local z by zOrder and clamps it to -99..0. For example, a
			/// middle object at z -10 moves to -60, while one at -70 stops at -99.
			/// </summary>
			private void AddZOrder(GameObject[] objects,float zOrder)
			{
					float limitTop = -100.0f;
					float limitBottom = 0.0f;
					foreach (var obj in objects)
					{
							var position = obj.transform.localPosition;
							position.z = Mathf.Clamp(position.z + zOrder, limitTop + 1f, limitBottom);
							obj.transform.localPosition = position;
					}
			}

			public override void CloseAllRetainUI ()
			{
					base.CloseAllRetainUI ();

					if (sickleDialog != null) {
							sickleDialog.Close (false);
					}
			}

			public void OnEnterTutorial(Tutorial.Event e)
			{
					if (e.stepGroup.EventTag == "FieldCollect")
					{
							if (counter != null && IsUtilizing)
							{
									StartCoroutine("WaitForTutorialProductComplete");
							}
					}
			}

			IEnumerator WaitForTutorialProductComplete()
			{
					// Input is locked while the planting request is pending, and the loop also
					// ends if the slot stops growing.
					if (!isUtilizeSuccess)
					{
							SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
					}
					while (!isUtilizeSuccess && IsUtilizing)
					{
							yield return null;
					}
					TutorialProductComplete();
			}

			void TutorialProductComplete()
			{
					counter.ExecuteShortenTime();
			}
}

/*
 * Shows the slot machine only while the slot event is active, loads its model in the home scene,
 * and opens the slot window on tap. Start hides the object when the event is inactive. In home,
 * Start runs LoadModel, which waits for IngameController to finish loading before it fetches the
 * model and refreshes the effects. A tap that comes before the model arrives only shows a loading
 * message.
 */
using System.Collections;
using UnityEngine;
using UniRx;

public class SlotMachine : TileObject {
	[SerializeField]
	private GameObject tutorialIcon;
	[SerializeField]
	private GameObject shiningEffect;

	private SlotMachineWindow slotMachineWindow;
	private SlotMachineModel model;

	[SerializeField]
	private string tapSe = string.Empty;

	public override void Start () {
		base.Start ();

		if (!EvtSlotMachine.IsActive ()) {
			gameObject.SetActive (false);
			return;
		}

		tutorialIcon.SetActive (false);
		shiningEffect.SetActive (false);

		if (SceneContext.IsHome) {
			StartCoroutine (LoadModel());
			shiningEffect.SetActive (!SlotMachineStorage.IsSlotMachineChecked());
		}
	}

	public void UpdateShine() {
		tutorialIcon.SetActive (IsShine());
		// During a tutorial, or outside home, the shine stays off even if the machine is
		// unchecked.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial || !SceneContext.IsHome) {
			shiningEffect.SetActive (false);
			return;
		}

		shiningEffect.SetActive (!SlotMachineStorage.IsSlotMachineChecked());
	}

	public override void OnTap(bool isHome) {
		if (tapSe != string.Empty) {
			SingletonBehaviour<SoundManager>.Instance.PlaySound(tapSe);
		}
		base.OnTap(isHome);

		if (! isHome) {
			return;
		}

		if (model == null) {
			NoticeFieldMessage(Localization.Get("Facility.DataLoading"));
			return;
		}
		if (!EvtSlotMachine.IsActive ()) {
			NoticeFieldMessage (Localization.Get("SlotMachine.FieldMessage.ClosedRoulette"));
			shiningEffect.SetActive (false);
			return;
		}

		// チュートリアル処理
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.SlotMachine, () => {
			if (slotMachineWindow == null) {
				model.UpdatePrize(Game.User.Items);

				slotMachineWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<SlotMachineWindow>("SlotMachineWindow");
				slotMachineWindow.Initialize(model);
				slotMachineWindow.OnDisappeared = () => {
					UpdateShine();
				};
				SlotMachineStorage.CheckSlotMachine();
				shiningEffect.SetActive (false);
			}
		}, true);
	}

	private IEnumerator LoadModel() {
		// 設備配置マネージャーの初期化が終了してからモデルの受信
		while (!IngameController.Instance.Loaded) {
			yield return null;
		}

		SlotMachineModel.Current().Done(m => {
			model = m;
			UpdateShine();
		}).AddTo(this);
	}

	/// <summary>
	/// The tutorial icon shows only in home, outside a running tutorial, while the slot
	/// supplemental tutorial is incomplete.
	/// </summary>
	private bool IsShine() {
		return SceneContext.IsHome && !SingletonBehaviour<TutorialManager>.Instance.InTutorial && ShouldShowSupplementalTutorial ();
	}

	private bool ShouldShowSupplementalTutorial() {
		return SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(SupplementalTutorialModel.Categories.SlotMachine).IsIncompleted;
	}
}

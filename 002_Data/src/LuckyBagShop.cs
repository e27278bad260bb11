/*
 * Lucky bag shop facility: shows its event objects only while the shop is open, drives its
 * tutorial icon and shine effects, and on a tap at home opens the lucky bag window after the
 * supplemental tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuckyBagShop : TileObject
{
	[SerializeField] private List<GameObject> outTermHideObjects; // ラッキーバッグ期間外の場合SetActive(false)を行うオブジェクト達
	[SerializeField] private string tapSe;
	[SerializeField] private GameObject iconEffect; // タップ可能を示すアイコンエフェクト
	[SerializeField] private GameObject shineEffect; // 抽選していないバッグがある場合に表示するエフェクト
	[SerializeField] private List<TapEventHandler> tapEventHandlers = new List<TapEventHandler>();

	LuckyBagWindow window;


	public override void Start()
	{
		base.Start();
		foreach(GameObject go in this.outTermHideObjects) go.SetActive(Game.Evt.IsLuckyBagShopOpen);
		if(Game.Evt.IsLuckyBagShopOpen)
		{
			// Tap handlers are wired only while the shop is open, so outside the term they do not
			// forward taps to OnTap.
			foreach(var handler in tapEventHandlers) handler.onTap = this.OnTap;
		}
		UpdateEffects();
	}

	public void UpdateEffects()
	{
		// エフェクトを初期化
		iconEffect.SetActive(false);
		shineEffect.SetActive(false);

		if(SingletonBehaviour<TutorialManager>.Instance.InTutorial) return;

		if(Game.Evt.IsLuckyBagShopOpen && SceneContext.IsHome)
		{
			var category = SupplementalTutorialModel.Categories.LuckyBag;
			var isActiveIcon = SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(category).IsIncompleted;
			this.iconEffect.SetActive(isActiveIcon);
			// The shine stays on until LuckyBagStorage records the bag as checked, which the
			// window callback in OnTap does.
			this.shineEffect.SetActive(!LuckyBagStorage.IsLuckyBagChecked());
		}
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);

		// The tap sound plays before the home and open checks, so it also sounds away from home or
		// while the shop is closed.
		if (!string.IsNullOrEmpty(tapSe))
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(tapSe);
		}

		if(isHome == false) return;

		if(Game.Evt.IsLuckyBagShopOpen == false)
		{
			NoticeFieldMessage(Localization.Get("LuckyBag.FieldMessage.Closed"));
			return;
		}

		// The window opens only while no reference is held; the tutorial step runs first and its
		// callback opens it.
		if(window == null)
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.LuckyBag, () =>
			{
				window = SingletonBehaviour<UIManager>.Instance.PresentUI<LuckyBagWindow>();
				window.Initialize();
				iconEffect.SetActive(false);
				shineEffect.SetActive(false);
				LuckyBagStorage.CheckLuckyBag();
			}, true);
		}
	}
}

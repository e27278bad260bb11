/*
 * Crystal roulette facility: hidden when no crystal roulette is active, it preloads prize icons,
 * schedules each roulette's future resets, shows a shine until every crystal roulette has been
 * checked, and on a tap at home opens the recommended roulette's window after the supplemental
 * tutorial. Initialize, called by PutRoulette after instantiation, starts one WaitReset coroutine
 * per roulette with upcoming resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class Roulette : TileObject
{
	RouletteWindow rouletteWindow = null;

	[SerializeField] private GameObject shiningEffect;
	[SerializeField] private GameObject iconEffect;
	public string tapSe = string.Empty;

	public void Initialize()
	{
		if(OprRoulette.ExistActiveCrystalRoulettes)
		{
			PreloadShopItemIcon();
		}

		// Only future reset times are kept; each roulette waits on its own reset times.
		foreach(var r in OprRoulette.ActiveCrystalRoulettes.Where(r => r.Sale != null))
		{
			var resetDictionary = new Dictionary<GameTime, int>();
			// Keys are reset times and values the roulette id; a repeated time simply overwrites
			// the same id.
			foreach(var resetAt in r.Sale.resetAts.Where(t => t > GameTime.Now))
			{
				resetDictionary[resetAt] = r.id;
			}
			if(resetDictionary.Count > 0) StartCoroutine(WaitReset(resetDictionary));
		}
	}

	public override void Start()
	{
		this.iconEffect.SetActive(false);

		if(!OprRoulette.ExistActiveCrystalRoulettes)
		{
			gameObject.SetActive(false); // ルーレットを非アクティブにする
			return;
		}

		base.Start();
		
		UpdateShine();
	}

	private IEnumerator WaitReset(Dictionary<GameTime, int> resetAts)
	{
		List<GameTime> sortedTime = resetAts.Keys.OrderBy(key => key).ToList(); 
		// Now is prepended so each wait is the gap from the previous time, rounded to whole
		// seconds: resets 30 s and 90 s ahead wait 30 s, reset, then wait 60 s and reset again.
		sortedTime.Insert(0, GameTime.Now);

		for(int i = 1; i < sortedTime.Count;)
		{
			var span = sortedTime[i] - sortedTime[i - 1];
			yield return new WaitForSeconds(Mathf.Round((float)span.TotalSeconds));
			RouletteStorage.ResetCrystalRoulette(resetAts[sortedTime[i]]);
			UpdateShine();
			++i;
		}
	}

	public void UpdateShine()
	{
		// Both effects stay off during the tutorial or away from home.
		if(SingletonBehaviour<TutorialManager>.Instance.InTutorial || !SceneContext.IsHome)
		{
			this.ShineEnable(false);
			this.iconEffect.SetActive(false);
			return;
		}

		var checked_ = RouletteStorage.IsAllCrystalRouletteChecked();
		this.ShineEnable(!checked_);
		
		var category = SupplementalTutorialModel.Categories.RouletteSale;
		var isActiveIcon = SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(category).IsIncompleted;
		this.iconEffect.SetActive(isActiveIcon);
	}

	private void ShineEnable(bool enable)
	{
		shiningEffect.SetActive(enable);
	}

	private void PreloadShopItemIcon()
	{
		foreach(var r in OprRoulette.ActiveCrystalRoulettes)
		foreach(var prize in r.roulettePrizes)
		{
			SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(prize.ImagePath, (sprite) => {});
		}
	}

	public override void OnTap(bool isHome)
	{
		if (tapSe != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(tapSe);
		}

		base.OnTap(isHome);

		if(isHome == false) return;

		if(!OprRoulette.ExistActiveCrystalRoulettes)
		{
			NoticeFieldMessage(Localization.Get("Roulette.FieldMessage.ClosedRoulette"));
			return;
		}

		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.RouletteSale, () => {
			if(rouletteWindow == null)
			{
				// Marking all roulettes checked before UpdateShine turns the shine off for this
				// opening.
				RouletteStorage.CheckAllCrystalRoulette();
				UpdateShine();

				rouletteWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteWindow>("RouletteWindow");
				
				var r = Game.Opr.roulettes.Find(r2 => r2.id == Game.Opr.recommendedRouletteId);
				rouletteWindow.InitializeForCrystal(r, null);
			}

			// The icon effect is hidden even when the window is already open.
			iconEffect.SetActive(false);
		}, true);
	}
}

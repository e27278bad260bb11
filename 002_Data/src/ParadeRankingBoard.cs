/*
 * Parade ranking board tile of 1×3 cells; a tap opens the parade ranking window whenever
 * ParadeManager.CheckVisible allows, without calling the base tap or checking isHome.
 */
using UnityEngine.Assertions;
using UniRx;

public class ParadeRankingBoard : TileObject
{
	public override void Start()
	{
		AdjustGridPosition();

		base.Start();
	}

	public override GridUV GetGridSize()
	{
		return new GridUV(1, 3);
	}

	public override void OnTap(bool isHome)
	{
		if(!ParadeManager.CheckVisible()) return;

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeRankingWindow>();
		window.Initialize();
	}
}

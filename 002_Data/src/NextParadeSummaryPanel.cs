/*
 * Opens the reduce-time window; an immediate reduction creates the next parade right away.
 */
using UnityEngine;

public class NextParadeSummaryPanel : ParadeSummaryPanel
{
	public void OnReduceTimeButtonClicked()
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeReduceTimeWindow>();
		window.Initialize();
		window.onImmediateReduce = (()=>{
			ParadeManager.Instance.CreateNextParade();
		});
	}
}

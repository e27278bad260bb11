/*
 * Creates the ranking view on the first Initialize, initializes it and sets it as the window's
 * root; later calls do nothing.
 */
using UnityEngine;


public class BalloonRankingWindow : WindowUI {

    BalloonRankingView view;

    public void Initialize() {
        if (view == null) {
            view = UIManager.Instance.GenerateUI<BalloonRankingView> ("BalloonRankingView");
            view.Initialize ();
            SetRootUI (view);
        }
    }
}

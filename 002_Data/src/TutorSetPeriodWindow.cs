/*
 * Window that holds a tutor and, on start, creates the period view as its root and initializes it
 * with that tutor.
 */
using UnityEngine;


public class TutorSetPeriodWindow : WindowUI
{

    private TutorSetPeriodView periodView;
    private Model.MstTutor mst;

    /// <summary>
    /// Must be called before Start runs, since Start passes the stored tutor to the view.
    /// </summary>
    public void Initialize(Model.MstTutor mst)
    {
        this.mst = mst;
    }

    private void Start()
    {
        if (this.periodView == null)
        {
			this.periodView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TutorSetPeriodView>("TutorSetPeriodView");
            this.SetRootUI(this.periodView);

            this.periodView.Initialize(mst);

        }
    }

}

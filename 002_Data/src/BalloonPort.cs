/*
 * Balloon port for the balloon event. While the event is active, Start spawns a tappable Balloon
 * here and routes its taps back to OnTap. It also starts a coroutine that toggles the fever
 * objects every 10 seconds and makes the balloon shine until the BalloonTap tutorial is done. When
 * only the display period remains, Start instead checks for unreceived rewards and shows a message
 * plate. For layout editing, StartLayoutEdit destroys the balloon and EndLayoutEdit reruns Start
 * to rebuild it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Con = UniRx.Observable;

public class BalloonPort : BalloonBase, ILayoutBehaviour
{
    [SerializeField]
    private Prefab balloonPrefab;

    [SerializeField]
    private GameObject[] feverObjects;

    private Balloon balloon = null;

    private BalloonWindow window;

    private MessagePlate plate;

    public override void Start()
    {
        base.Start();
        // Takes over the shared static hook, so InsertTutorial from any balloon object turns off
        // this port's shine.
        BalloonBase.SetTutorialHook(() => this.InsertTutorialHook());

        if (!EvtBalloon.Exist) return;

        if (EvtBalloon.Current.IsActive)
        {
            this.StartCoroutine(SetActiveFeverRoutine());
            balloon = SingletonBehaviour<FarmRoot>.Instance.Instantiate<Balloon>(balloonPrefab);
            balloon.transform.position = transform.position;
            // The balloon forwards its taps here, so tapping it runs CallOnSituation with the
            // event times.
            balloon.OnTapped = OnTap;

            //チュートリアル中なら光らせない
            if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
            {
                // During the main tutorial the shine is forced off regardless of the BalloonTap
                // tutorial state.
                balloon.Shine(false);
                return;
            }

            // Shines only while the BalloonTap supplemental tutorial is still undone.
            this.balloon.Shine(!IsTutorialDone());
        }
        else if (EvtBalloon.Current.IsDisplay)
        {
            this.LoadRewardModel();
        }
    }

    protected override void OnTapAfterStartAt(bool isHome)
    {
        // A tap while the balloon is flying only shows the moving message and opens nothing.
        if (this.balloon.IsMoving)
        {
            this.NoticeFieldMessage(Localization.Get("Balloon.Moving"));
            return;
        }
        //ウィンドウがひらいていたらスルー
        if (this.window == null)
        {
            this.InsertTutorial(() =>
            {
                this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BalloonWindow>("BalloonWindow");
                // On the home field the window gets a takeoff callback that launches the balloon;
                // elsewhere it is initialized with IngameController's user as a player instead.
                if (isHome)
                {
                    this.window.Initialize(() => this.FlightBalloon());
                }
                else
                {
                    this.window.Initialize(IngameController.Instance.User.AsPlayer());
                }
            });
        }
        // The refresh runs on every tap past the moving check, even when the window is already
        // open.
        BalloonManager.Instance.RefreshBalloonModel();
    }

    protected override void OnTapInAfterEndAt(bool isHome)
    {
        // After the event end only the home player who finished the tutorial sees the rewards
        // window; closing it rechecks rewards through OnCloseRewardWindow.
        if (isHome && IsTutorialDone())
        {
            this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BalloonWindow>("BalloonWindow");
            this.window.InitializeRewards();
            this.window.OnDisappeared = this.OnCloseRewardWindow;
        }
        else
        {
            NoticeFieldMessage(Localization.Get("Balloon.EventEnd"));
        }
    }

    public void InsertTutorialHook()
    {
        if (this.balloon != null)
        {
            this.balloon.Shine(false);
        }
    }

    public void FlightBalloon()
    {
        this.balloon.Takeoff();
    }

    private void LoadRewardModel()
    {
        // Asynchronous: the plate is created or closed only when the reward index request
        // completes.
        BalloonRewardModel.Index().Done(m =>
        {
            BalloonRewardModel.CurrentState current = m;
            var existNotRecievedReward = EvtBalloon.Current.ExistNotRecievedReward(current);

            if (existNotRecievedReward)
            {
                CreateMessagePlate();
            }
            else if (this.plate != null)
            {
                this.plate.Close();
            }
        });
    }

    private void CreateMessagePlate()
    {
        // At most one plate exists; repeated reward checks keep the existing one.
        if (this.plate != null)
        {
            return;
        }

        if (this.gameObject == null)
        {
            return;
        }
        this.plate = SingletonBehaviour<UIManager>.Instance.GenerateUI<MessagePlate>("MessagePlate");
        // The plate sits at ToolTipPosition and shows displayUntil formatted with a localized
        // format string.
        this.plate.Initialize(this.gameObject, this.ToolTipPosition(), EvtBalloon.Current.displayUntil.ToString(Localization.Get("Balloon.DisplayUntilFormat")));
    }

    private void OnCloseRewardWindow()
    {
        Debug.Log("-----------------------------: RewardView Closed.");
        if (EvtBalloon.Exist && EvtBalloon.Current.IsDisplay)
        {
            this.LoadRewardModel();
        }
    }

    void SetEnableFeverObjects(bool enabled)
    {
        foreach (GameObject obj in this.feverObjects)
        {
            obj.SetActive(enabled);
        }
    }

    IEnumerator SetActiveFeverRoutine()
    {
        // Loops for as long as the coroutine runs, re-reading the fever flag every 10 seconds, so
        // a fever change shows within that delay.
        while (true)
        {
            var fever = EvtBalloon.Current.IsFever;
            SetEnableFeverObjects(fever);
            yield return new WaitForSeconds(10.0f);
        }
    }

    public override Vector3 ToolTipPosition()
    {
        var toolTipPosition = base.ToolTipPosition();
        // Offsets the base point by 200 on x and -30 on y; a base of (0, 0, 0) gives (200, -30,
        // 0).
        toolTipPosition.x += 200.0f;
        toolTipPosition.y += -30.0f;
        return toolTipPosition;
    }

    public void StartLayoutEdit()
    {
        if (this.balloon != null)
        {
            // Only the balloon is destroyed here; EndLayoutEdit reruns Start, which spawns a new
            // one if the event is active.
            UnityEngine.Object.Destroy(this.balloon.gameObject);
        }
    }

    public void EndLayoutEdit()
    {
        this.Start();
    }

}  // class BalloonPort : BalloonBase 

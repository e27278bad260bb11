/*
 * Watches two-finger drags each frame and opens the environment switch window when a set gesture
 * finishes. While both fingers are down and each has moved at least 50 units from its start,
 * finger 0 steps Nil→TR→BR and finger 1 steps Nil→BL→TL according to their drag angles. When that
 * condition stops holding, the pair of states is checked, Game.CheckAccess is awaited on a match,
 * and both states are reset.
 */
using UnityEngine;

/// <summary>Admin起動のイベントを呼び出す</summary>
public class AdminEventHandler : MonoBehaviour
{
    /// <summary>Adminを起動する状態</summary>
    private enum States
    {
        Nil, TR, BR, BL, TL,
    };

    private States finger0State = States.Nil;

    private States finger1State = States.Nil;

    /// <summary>Update is called on every frame, if the MonoBehaviour is enabled.</summary>
    private void Update()
    {
        // 入力情報を取得
        FingerGestures.Finger finger0 = FingerGestures.GetFinger(0);
        FingerGestures.Finger finger1 = FingerGestures.GetFinger(1);

        // Both fingers must pass the distance check in the same frame; once either fails, the else
        // branch judges and clears the gesture, so an interrupted drag must start over from Nil.
        if (finger0.IsDown == true && finger0.DistanceFromStart >= 50f && finger1.IsDown == true && finger1.DistanceFromStart >= 50f)
        {
            // 角度を状態に投げる
            this.finger0State = this.FindNewStateTop(this.finger0State, this.AngleForFinger(0));
            this.finger1State = this.FindNewStateBottom(this.finger1State, this.AngleForFinger(1));
        }
        else
        {
            // 成功してるかどうか
            if (this.finger0State == States.BR && this.finger1State == States.TL)
            {
                // AdminMode runs only from the Done callback, after the access check resolves.
                Game.CheckAccess().Done(_ =>
                {
                    // Adminへ
                    this.AdminMode();
                });
            }

            // リセットする
            this.finger0State = States.Nil;
            this.finger1State = States.Nil;
        }
    }

    /// <summary>Adminのメインメニュー</summary>
    private void AdminMode()
    {
        SingletonBehaviour<UIManager>.Instance.PresentUI<TitleEnvSwitchWindow>();
    }

    /// <summary>指の角度を上下左右で決める</summary>
    /// <param name="index">指</param>
    /// <returns>角度</returns>
    private float AngleForFinger(int index)
    {
        FingerGestures.Finger finger = FingerGestures.GetFinger(index);

        Vector2 p1 = finger.StartPosition;
        Vector2 p2 = finger.Position;
        Vector2 distance = (p1 - p2).normalized;

        float atan2 = Mathf.Atan2(distance.y, distance.x);
        // Converts the Atan2 result from radians to degrees and adds 90; with the wrap and 360 − f
        // below, the drag direction comes out measured clockwise from +y. Example: a drag along +x
        // gives start − current (−1,0), Atan2 180°, then 270, then 360 − 270 = 90.
        float f = ((atan2 * 57.29578f) + 90f);
        if (f < 0f)
        {
            f = 360f + f;
        }
        // A drag exactly along +y gives Atan2 −90°, then 0, then 360, which none of the state
        // ranges accept.
        f = 360 - f;
        return f;
    }

    /// <summary>上手の角度から扱う状態を変更</summary>
    /// <param name="state">今の状態</param>
    /// <param name="angle">指の角度</param>
    /// <returns>新しい状態</returns>
    private States FindNewStateTop(States state, float angle)
    {
        // States only advance in order; an angle outside the quadrant expected for the current
        // state keeps the state unchanged.
        if (angle >= 0 && angle < 90 && state == States.Nil)
        {
            return States.TR;
        }
        else if (angle >= 90 && angle < 180 && state == States.TR)
        {
            return States.BR;
        }

        return state;
    }

    /// <summary>下手の角度から扱う状態を変更</summary>
    /// <param name="state">今の状態</param>
    /// <param name="angle">指の角度</param>
    /// <returns>新しい状態</returns>
    private States FindNewStateBottom(States state, float angle)
    {
        if (angle >= 180 && angle < 270 && state == States.Nil)
        {
            return States.BL;
        }
        else if (angle >= 270 && angle < 360 && state == States.BL)
        {
            return States.TL;
        }

        return state;
    }
}

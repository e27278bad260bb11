/*
 * Draws a ship on an ocean route. Initialize parents a TradeShipBehaviour under this object and
 * keeps the route curve, and both Apply overloads then place the ship at a route progress and turn
 * it toward one of four facings. A facing switches the behaviour between its front and back
 * animators and sets the sign of its x scale. Each switch, and each re-enable after Initialize,
 * replays the stored Move, Idle or Stop state, so the animation survives turning. Drawing depth
 * follows the ship's height on the map, and the warning icon adds its own starting depth on top of
 * that.
 */
using UnityEngine;
using System;

public class MapShipIcon : WorldMapObject
{
    enum AnimationState
    {
        Idle,
        Move,
        Stop,
    }

    [SerializeField] private UI2DSprite warningIcon;

    TradeShipBehaviour shipBehaviour;
    AnimationState state;

    OceanRouteCurve routeCurve;
    bool initialized;
    int warningIconDepthOffset;

    public Action OnClick;

    public UIButton Button {
        get { return GetComponent<UIButton>(); }
    }

    public void Initialize(OceanRouteCurve curve, TradeShipBehaviour shipBehaviour)
    {
        this.routeCurve = curve;
        this.shipBehaviour = shipBehaviour;
        shipBehaviour.transform.SetParent(transform, false);

        shipBehaviour.AdjustPivotCenterToOrigin();

        SetFrontRight();
        // Initialize must run before either Apply, because both use routeCurve and shipBehaviour.
        initialized = true;

        // Reads the warning icon's depth before any SetPosition changes it, so that depth is used
        // only as a fixed offset.
        warningIconDepthOffset = warningIcon.depth;
    }

    public void Apply(float progress)
    {
        SetPosition(progress);
        SetDirection(routeCurve.Gradient(progress));
    }

    /// <summary>
    /// Faces the point at targetProgress on the same curve rather than the direction of travel.
    /// </summary>
    public void Apply(float progress, float targetProgress)
    {
        SetPosition(progress);
        var target = routeCurve.Evalute(targetProgress) - Position;
        SetDirection(target);
    }

    private void SetPosition(float progress)
    {
        Position = routeCurve.Evalute(progress);
        // Ships lower on the map get higher depth and so draw in front. For example, y = 120.7
        // truncates to 120, giving depth -120, UIDepth -1200 and warning depth offset - 1200.
        var depth = ((int)Position.y) * -1;
        shipBehaviour.UIDepth = depth * 10;
        warningIcon.depth = warningIconDepthOffset + depth * 10;
    }

    private void SetDirection(Vector2 d)
    {
        // If either component is exactly zero, no branch matches and the current facing is kept.
        if (d.x > 0 && d.y > 0) {
            SetBackRight();
        }
        else if (d.x < 0 && d.y > 0) {
            SetBackLeft();
        }
        else if (d.x > 0 && d.y < 0) {
            SetFrontRight();
        }
        else if (d.x < 0 && d.y < 0) {
            SetFrontLeft();
        }
    }

    public void SetActiveWarningIcon(bool isActive)
    {
        warningIcon.gameObject.SetActive(isActive);
    }

    public void SetToMoveAnimation()
    {
        state = AnimationState.Move;
        ApplyAnimationState();
    }

    public void SetToIdleAnimation()
    {
        state = AnimationState.Idle;
        ApplyAnimationState();
    }

    public void SetToStopAnimation()
    {
        state = AnimationState.Stop;
        ApplyAnimationState();
    }

    private void SwitchAnimator(bool isFront)
    {
        shipBehaviour.SwitchAnimator(isFront);
        ApplyAnimationState();
    }

    void OnEnable()
    {
        if (initialized) {
            ApplyAnimationState();
        }
    }

    private void ApplyAnimationState()
    {
        // While inactive, nothing plays. OnEnable replays the stored state once Initialize has
        // run.
        if (gameObject.activeInHierarchy) {
            if (state == AnimationState.Move) {
                shipBehaviour.PlayMoveAnimation();
            }
            else if (state == AnimationState.Idle) {
                shipBehaviour.PlayIdleAnimation();
            }
            else {
                shipBehaviour.PlayStopAnimation();
            }
        }
    }

    private void SetFrontRight()
    {
        SwitchAnimator(true);
        // Front facings use a negative x scale for right and a positive one for left. Back facings
        // use the opposite signs.
        SetXScaleSign(shipBehaviour.transform, false);
    }

    private void SetFrontLeft()
    {
        SwitchAnimator(true);
        SetXScaleSign(shipBehaviour.transform, true);
    }

    private void SetBackRight()
    {
        SwitchAnimator(false);
        SetXScaleSign(shipBehaviour.transform, true);
    }

    private void SetBackLeft()
    {
        SwitchAnimator(false);
        SetXScaleSign(shipBehaviour.transform, false);
    }

    private void SetXScaleSign(Transform target, bool positive)
    {
        var sign = positive ? 1 : -1;
        var scale = target.localScale;
        // Keeps the magnitude and changes only the sign. For example, 0.8 with positive false
        // becomes -0.8.
        scale.x = sign * Mathf.Abs(scale.x);
        target.localScale = scale;
    }

    public void OnClicked()
    {
        if (OnClick != null) {
            OnClick();
        }
    }
}

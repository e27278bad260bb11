/*
 * Raises concentration events for a finger that stays near where it touched down. It sends Started
 * on touch-down, Updated on each later frame while the finger stays within ThresholdDist of its
 * start, and Ended when it lifts or moves too far. ProcessFinger turns each frame's finger phase
 * into calls to FireEvent. FireEvent keeps the started flag, stamps the start time, updates
 * selection, and delivers the event to OnFingerConcentration handlers and then through
 * TrySendMessage.
 */
using UnityEngine;

/// <summary>
/// Sends finger concentrated events
/// </summary>
[AddComponentMenu("FingerGestures/Finger Events/Finger Concentration Detector")]
public class FingerConcentrationDetector : FingerEventDetector<FingerConcentrationEvent>
{
    public string MessageName = "OnFingerConcentration";

	/// <summary>
	/// When false, FireEvent returns before changing any state, so started never becomes true and
	/// no phase is raised at all.
	/// </summary>
	public bool TrackConcentration = true;
    /// <summary>
    /// Largest distance from the touch start, in DistanceUnit, that keeps concentration alive;
    /// ToPixels converts it before it is compared with DistanceFromStart.
    /// </summary>
    public float ThresholdDist = 0.5f;
    public DistanceUnit DistanceUnit = DistanceUnit.Centimeters;

    // internal
    bool started;

    // custom event handlers
	public event FingerEventHandler OnFingerConcentration;

	bool FireEvent( FingerConcentrationEvent e, FingerConcentrationPhase phase, Vector2 position, bool updateSelection )
    {
        if( !TrackConcentration )
            return false;

        e.Phase = phase;
        e.Position = position;

        if( e.Phase == FingerConcentrationPhase.Started )
        {
            started = true;
            e.StartTime = Time.time;
        }
        else if( e.Phase == FingerConcentrationPhase.Ended )
            started = false;

        if( updateSelection )
            UpdateSelection( e );

        e.Name = MessageName;
        if( OnFingerConcentration != null )
			OnFingerConcentration( e  );

        TrySendMessage( e );

        return true;
    }

    protected override void ProcessFinger( FingerGestures.Finger finger )
    {
        FingerConcentrationEvent e = GetEvent( finger );

        bool eventFired = false;

        // detect phase transitions
        if( finger.Phase != finger.PreviousPhase )
        {
            if( finger.Phase == FingerGestures.FingerPhase.Begin )
            {
                eventFired |= FireEvent( e, FingerConcentrationPhase.Started, finger.Position, !eventFired );
                return;
            }
            else if( finger.Phase == FingerGestures.FingerPhase.None )
            {
                if( started )
                    eventFired |= FireEvent( e, FingerConcentrationPhase.Ended, finger.Position, !eventFired );
                return;
            }
        }

        if( finger.Phase == FingerGestures.FingerPhase.None )
            return;

        // An Ended caused by too much movement clears started, so later frames of the same touch
        // raise nothing until a new Begin.
        if( !started )
            return;

        // sudden finger movement kills concentration state
        if( finger.DistanceFromStart <= ToPixels( ThresholdDist ) )
            eventFired |= FireEvent( e, FingerConcentrationPhase.Updated, finger.Position, !eventFired );
        else
            eventFired |= FireEvent( e, FingerConcentrationPhase.Ended, finger.Position, !eventFired );
    }

    float ToPixels( float distance )
    {
        return distance.Convert( DistanceUnit, DistanceUnit.Pixels );
    }

    float ToSqrPixels( float distance )
    {
        float dist = ToPixels( distance );
        return dist * dist;
    }
}

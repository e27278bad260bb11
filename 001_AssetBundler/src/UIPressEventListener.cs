/*
 * Runs the onPress delegate list when a press begins and the onPressUp list when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPressEventListener : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onPressUp = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        if (pressed) EventDelegate.Execute(onPress);
        else EventDelegate.Execute(onPressUp);
    }
}

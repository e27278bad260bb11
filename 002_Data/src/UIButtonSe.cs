/*
 * Plays a named sound effect through SoundManager when the UI event chosen by trigger arrives. The
 * private handlers receive hover, press, click and long-press messages and do nothing while the
 * component is disabled. OnOneShot plays on the first click and then switches trigger to
 * OnSilence, which no handler matches, so later clicks are silent.
 */
using UnityEngine;

public class UIButtonSe : MonoBehaviour
{
	public string audioClip;
	public Trigger trigger;
	public int priority;
	public float volume = 1.0f;
	public float pitch = 1.0f;

    public enum Trigger
    {
        OnClick     = 0,
        OnMouseOver = 1,
        OnMouseOut  = 2,
        OnPress     = 3,
        OnRelease   = 4,
        OnClickOff  = 5,
        OnOneShot   = 6,
        OnSilence   = 7,
		OnLongPress = 8,
    }

    private void OnHover(bool isOver)
	{
		if (enabled)
		{
			// && binds tighter than ||, so this reads as (over and OnMouseOver) or (not over and
			// OnMouseOut).
			if (isOver && (trigger == Trigger.OnMouseOver) || !isOver && (trigger == Trigger.OnMouseOut))
			{
				SingletonBehaviour<SoundManager>.Instance.PlaySound(audioClip, volume, pitch, priority);
				PlaySound();
			}
		}
	}

	private void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && (trigger == Trigger.OnPress) || !isPressed && (trigger == Trigger.OnRelease))
			{
				PlaySound();
			}
		}
	}

	private void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			PlaySound();
		}
		else if (enabled && trigger == Trigger.OnOneShot)
		{
			PlaySound();
			trigger = Trigger.OnSilence;
		}
	}

	private void OnLongPressInterval(float pressedTime)
	{
		if(enabled && trigger == Trigger.OnLongPress)
		{
			PlaySound();
		}
	}

	public void PlaySound()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySound(audioClip, volume, pitch, priority);
	}
}

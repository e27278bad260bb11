/*
 * Two toggles show and set whether background music and sound effects play, with on meaning not
 * muted.
 */
using UnityEngine;

public class SoundSettingWindow : WindowUI
{
	[SerializeField]
	private UIToggle bgmToggle;

	[SerializeField]
	private UIToggle seToggle;

	private void Start()
	{
		bgmToggle.value = !SingletonBehaviour<BgmManager>.Instance.IsMute;
		seToggle.value = !SingletonBehaviour<SoundManager>.Instance.isMute;
	}

	public void OnBgmToggleChange()
	{
		// Acts only when the toggle disagrees with the mute flag, so the values set in Start write
		// nothing and each real change is saved once.
		if (bgmToggle.value == SingletonBehaviour<BgmManager>.Instance.IsMute)
		{
			SingletonBehaviour<BgmManager>.Instance.IsMute = !bgmToggle.value;
			SingletonBehaviour<BgmManager>.Instance.SaveMute();
		}
	}

	public void OnSeToggleChange()
	{
		if (seToggle.value == SingletonBehaviour<SoundManager>.Instance.isMute)
		{
			SingletonBehaviour<SoundManager>.Instance.isMute = !seToggle.value;
			SingletonBehaviour<SoundManager>.Instance.SaveVolume();
		}
	}
}

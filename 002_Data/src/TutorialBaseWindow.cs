/// <summary>
/// Tutorial window base that plays its open sound immediately through SoundManager.
/// </summary>
public class TutorialBaseWindow : WindowUI
{
  protected override void PlayOpenSound()
  {
    SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate(openSe, 1f, 1f);
  }
}

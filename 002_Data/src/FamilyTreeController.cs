/*
 * Loads the family tree scene by initializing its singleton and waiting until it reports
 * completion; escape returns to the in-game scene.
 */
using System.Collections;

public class FamilyTreeController : SceneController
{
    protected override IEnumerator LoadSceneRoutine()
    {
        SingletonBehaviour<FamilyTree>.Instance.Initialize();
        while (!SingletonBehaviour<FamilyTree>.Instance.IsInitializeEnd())
        {
            yield return null;
        }
    }

    protected override void OnEscapeKeyPress()
    {
        base.OnEscapeKeyPress();
        // Moves by scene name, unlike the DNA controllers, which call MoveIngame.
        MoveScene("Ingame");
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_return");
    }
}

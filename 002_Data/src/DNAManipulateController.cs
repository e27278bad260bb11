/*
 * Loads the DNA manipulation scene by initializing the shared DNA singleton, and returns to the
 * in-game scene when escape is pressed.
 */
using System.Collections;


public class DNAManipulateController : SceneController
{
    protected override IEnumerator LoadSceneRoutine()
    {
        SingletonBehaviour<DNACommon>.Instance.Initialize();
        // Checks once per frame, so the tutorial is queued only after initialization reports done.
        while (!SingletonBehaviour<DNACommon>.Instance.IsInitialized)
        {
            yield return null;
        }
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ChildAppearance);
    }

    protected override void OnEscapeKeyPress()
    {
        base.OnEscapeKeyPress();
        MoveIngame();
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_return");
    }
}

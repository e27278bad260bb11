/*
 * Loads the DNA reference scene once the shared DNA singleton is initialized, and returns to the
 * in-game scene when escape is pressed.
 */
using System.Collections;

public class DNAReferenceController : SceneController
{
    protected override IEnumerator LoadSceneRoutine()
    {
        SingletonBehaviour<DNACommon>.Instance.Initialize();
        while (!SingletonBehaviour<DNACommon>.Instance.IsInitialized)
        {
            yield return null;
        }
        // Runs only after the wait loop above exits, once initialization reports done.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.DNAReferenceTap);
    }

    protected override void OnEscapeKeyPress()
    {
        base.OnEscapeKeyPress();
        MoveIngame();
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_return");
    }
}

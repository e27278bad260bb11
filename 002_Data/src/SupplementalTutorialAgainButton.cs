/*
 * Button that looks up a supplemental tutorial by its model's category, shows its title, and
 * replays it on tap.
 */
#pragma warning disable 0649
using UnityEngine;

public class SupplementalTutorialAgainButton : MonoBehaviour
{
    [SerializeField]
    private UILabel buttonLabel; //ボタンのラベル

    private SupplementalTutorial supplementalTutorial;

    public void Initialize(SupplementalTutorialModel model)
    {
        // Initialize must run before a tap, because OnButtonTap uses the tutorial found here.
        supplementalTutorial = SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(model.category);
        UpdateView();
    }

    private void UpdateView()
    {
        buttonLabel.text = supplementalTutorial.title;
    }

    public void OnButtonTap()
    {
        supplementalTutorial.ShowOnly();
    }
}

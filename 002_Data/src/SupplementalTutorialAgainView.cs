/*
 * Lists one replay button per supplemental tutorial, or an empty label when there are none, and
 * switches the butler's speech to the tutorial line. On back it restores the menu line and returns
 * through navigation.
 */
#pragma warning disable 0649
using Data;
using UniLinq;
using UnityEngine;

/// <summary>
/// 補足チュートリアル案内を再度読むview
/// </summary>
public class SupplementalTutorialAgainView : BaseUI
{
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private Prefab againButton;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UILabel emptyLabel;
    private UILabel butlerSpeechLebel;

    public void Initialize(UILabel speechLebel)
    {
        var models = SingletonBehaviour<TutorialManager>.Instance.GetSortedSupplementalTutorialModels();
        // The empty label is shown only when no models exist; otherwise buttons fill the grid in
        // the order TutorialManager sorts them.
        if (models.Count > 0)
        {
            emptyLabel.gameObject.SetActive(false);
            foreach (var model in models)
            {
                //ボタン個数分生成
                var item = Util.InstantiateTo<SupplementalTutorialAgainButton>
                    (
                        grid.gameObject,
                        againButton
                    );
                // Names come from the category value, e.g. category 5 gives item005.
                item.name = string.Format("item{0:000}", (int)model.category);
                item.Initialize(model);
            }

            // Layout runs after all buttons exist, so the scroll reset measures the full list.
            grid.Reposition();
            scrollView.ResetPosition();
        }
        else
        {
            emptyLabel.gameObject.SetActive(true);
        }

        butlerSpeechLebel = speechLebel;
        //コラボ中はコラボ用のセリフに
        if (butlerSpeechLebel != null)
        {
            var collabo = Game.Evt.IsCollaboration;
            butlerSpeechLebel.text = collabo
                ? Game.Evt.collaboration.tutorialMessage
                : Localization.Get("ButlerMenu.SupplementalTutorialAgain.Message");
        }
    }

    public void OnBackButton()
    {
        if (butlerSpeechLebel != null)
        {
            var collabo = Game.Evt.IsCollaboration;
            butlerSpeechLebel.text = collabo
                ? Game.Evt.collaboration.menuMessage
                : Localization.Get("ButlerMenu.TopButler.Message");
        }

        if (navigation != null)
        {
            navigation.Back();
        }
    }
}

/*
 * Field object for the costume donation event. Start shows the configured objects only while the
 * event runs and sets the shine effect. UpdateEffects lights the shine only on the home field,
 * outside the main tutorial, while the CostumeDonation supplemental tutorial is incomplete. A tap
 * plays its sound, then on the home field either reports the event as closed or runs that tutorial
 * before opening the donation window and clearing the shine.
 */
using System.Collections.Generic;
using UnityEngine;

public class CostumeDonation : TileObject
{
    [SerializeField]
    private List<GameObject> outTermHideObjects;

    [SerializeField]
    private string tapSe;

    [SerializeField]
    private GameObject shineEffect;

    public override void Start()
    {
        base.Start();

        foreach (var go in this.outTermHideObjects)
        {
            go.SetActive(Game.Evt.IsCostumeDonation);
        }

        shineEffect.SetActive(false);

        this.UpdateEffects();
    }

    public void UpdateEffects()
    {
        if (Game.Evt.IsCostumeDonation && SceneContext.IsHome && !SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            var c = SupplementalTutorialModel.Categories.CostumeDonation;
            bool incompleted = SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(c).IsIncompleted;

            shineEffect.SetActive(incompleted);
        }
        else
        {
            shineEffect.SetActive(false);
        }
    }

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);

        // An empty or unset tapSe means no sound is played.
        if (!string.IsNullOrEmpty(this.tapSe))
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.tapSe);
        }

        // On another player's field the tap only plays the sound.
        if (!isHome)
        {
            return;
        }

        if (!Game.Evt.IsCostumeDonation)
        {
            this.NoticeFieldMessage(Localization.Get("CostumeDonation.FieldMessage.Closed"));
            return;
        }

        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.CostumeDonation, () =>
        {
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CostumeDonationWindow>();
            window.Initialize();

            shineEffect.SetActive(false);
        }, true);
    }
}

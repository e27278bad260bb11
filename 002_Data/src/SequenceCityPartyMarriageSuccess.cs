/*
 * Replaces the base marriage cut-in: AvatarManager.ReceiveSpouse hands fromAvatar's spouse to
 * toAvatar, then a butler popup appears, and the sequence ends only when that popup's callback
 * fires.
 */
using System.Collections;
using Data;

public class SequenceCityPartyMarriageSuccess : SequenceMarriageSuccess
{
    protected override IEnumerator PlayMarriageCutin()
    {
        bool finish = false;

        SingletonBehaviour<AvatarManager>.Instance.ReceiveSpouse(fromAvatar, toAvatar, () =>
        {
            ButlerMessagePopup.Generate(Localization.Get("TreadShip.CityParty.Partner.Bort"), () => { finish = true; });
        });

        while (!finish) { yield return null; }
    }
}

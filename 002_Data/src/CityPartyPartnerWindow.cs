/*
 * Hosts a CityPartyPartnerView as the window's root UI. Closing first asks a yes/no question, and
 * on OK it rejects the party candidates through the city controller, running the normal close only
 * after that request is done.
 */
using Model;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CityPartyPartnerWindow : WindowUI {

    public void Initialize(TradeShipAvatarContainerModel container, List<NpcAvatarModel> npcs)
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<CityPartyPartnerView>();
        view.Initialize(container, npcs);
        SetRootUI(view);
    }

    public override void OnCloseButtonClicked()
    {
        var confirmWindow = AvatarConfirmWindow.GenerateYesNoAsButler(
            Localization.Get("TradeShip.CityParty.PartnerWindow.Close"),
            AnimationRequest.Avatar.Unskillful()
        );
        confirmWindow.onOK = (d) => 
            TradeManager.CityController.RejectCandidates().Done(_ => base.OnCloseButtonClicked());
    }
}

/*
 * Hosts a kiosk screen; the first Initialize generates a KioskView, sets it as root UI and passes
 * the facility, and later calls do nothing.
 */
using UnityEngine;

public class KioskWindow : WindowUI
{
    FacilityModel kioskFacility;
    GameObject expansionBasket;
    KioskView view;

    public void Initialize(FacilityModel kioskFacility)
    {
        if (view != null)
        {
            return;
        }
        this.kioskFacility = kioskFacility;
        view = SingletonBehaviour<UIManager>.Instance.GenerateUI<KioskView>();
        SetRootUI(view);
        view.Initialize(this.kioskFacility);
    }
}

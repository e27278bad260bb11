/*
 * Hosts the lucky bag view and runs a purchase: it confirms the crystal cost, requests the draw,
 * then closes this window and opens the cut-in with the results.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;

public class LuckyBagWindow : WindowUI
{
    LuckyBagView view;

    public void Initialize()
    {
        // A second call keeps the existing view instead of creating another.
        if (view != null) return;

        view = SingletonBehaviour<UIManager>.Instance.GenerateUI<LuckyBagView>();
        SetRootUI(view);

        view.Initialize(OnBuy);
    }

    public void OnBuy(EvtLuckyBag bag)
    {
        var window = UseDiamondWindow.GenerateYesNo(Localization.Get("LuckyBag.UseDiamondWindow.Message"),
                                                    bag.crystal, string.Empty);

        window.onUseCrystal = applyMethod =>
        {
            LuckyBagResultModel.Draw(bag)
                               .Done((List<LuckyBagResultModel> result) =>
                                    {
                                        // The cost is applied only after the draw succeeds, and
                                        // only when the confirm window supplied a method to apply
                                        // it.
                                        if (applyMethod != null)
                                        {
                                            applyMethod(bag.crystal, Vector3.zero);
                                        }

                                        // This window closes before the cut-in is presented with
                                        // the results, the crystal price and the bag image.
                                        OnCloseButtonClicked();

                                        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinLuckyBagWindow>();
                                        cutin.Initialize(result, bag.crystal, bag.assetPath);
                                    })
                               .WithLock(UIManager.LockType.Transparent)
                               .Conflict((string msg) => ConfirmWindow.GenerateOK(msg, null));
        };
    }
}

/*
 * Represents one crystal payment: RequireChargeIfNeeded checks the user's balance and, when short,
 * opens the charge window, whose closing after a successful charge emits on OnChargeObservable;
 * Execute then deducts the amount and, in game, drops a falling crystal icon.
 */
using System;
using UnityEngine;
using UniRx;

public class CrystalRequest
{
    UserModel user;
    int needCrystal;
    Vector3 fallIconPosition;
    Subject<Unit> onChargeStream = new Subject<Unit>();
    CrystalChargeWindow chargeWindow;


    public CrystalRequest(UserModel user, int needCrystal, Vector3 fallIconPosition)
    {
        this.user = user;
        this.needCrystal = needCrystal;
        this.fallIconPosition = fallIconPosition;
    }
    public CrystalRequest(UserModel user, int needCrystal)
        : this(user, needCrystal, Vector3.zero)
    {
    }


    public int Crystal { get { return needCrystal; } }


    public IObservable<Unit> OnChargeObservable
    {
        get { return onChargeStream.AsObservable(); }
    }


    /// <summary>
    /// クリスタルが足りなければ、自動的にチャージランチャーを出す。
    /// 
    /// </summary>
    /// <returns>クリスタルが足りなかったか？</returns>
    public bool RequireChargeIfNeeded()
    {
        if (user.Crystal >= needCrystal)
            return false;
        // The window is opened at most once per request, since chargeWindow is never cleared;
        // later shortfalls just return true.
        if (chargeWindow == null)
        {
            chargeWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CrystalChargeWindow>();
            chargeWindow.onWillDisappear = () => {
                if (chargeWindow.Charged)
                    onChargeStream.OnNext(Unit.Default);
            };
        }
        return true;
    }


    public void Execute()
    {
        // A zero or negative cost does nothing: no deduction and no icon.
        if (needCrystal <= 0) return;

        if (user.Crystal < needCrystal)
            throw new Exception("Crystal is not enough.");

        user.Crystal -= needCrystal;

        if (IngameController.Instance != null)
            SingletonBehaviour<IconLauncher>.Instance.CreateFallCrystalIcon(fallIconPosition, -needCrystal);
    }
}

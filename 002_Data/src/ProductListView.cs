/*
 * Base for the tabbed product lists. It holds the age, monthly spending and click callback given
 * by Initialize, and exposes load and appear signals. LoadEndObservable emits only after the
 * subclass has signaled loadEndObservable and OnAppear has signaled animationEndObservable, with
 * Zip pairing the two in order. The two virtual loaders wrap the store product query and the sale
 * operation update as observables.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public abstract class ProductListView : BaseUI
{
    protected AgeVerificationView.Age age;
    protected int monthTotalPrice;
    protected Action<InAppProduct> onClickCallback;

    protected Subject<Unit> onAppearObservable = new Subject<Unit>();
    protected Subject<Unit> loadEndObservable = new Subject<Unit>();
    protected Subject<Unit> animationEndObservable = new Subject<Unit>();

    public void Initialize(AgeVerificationView.Age age, int monthTotalPrice, Action<InAppProduct> onClickCallback)
    {
        this.age = age;
        this.monthTotalPrice = monthTotalPrice;
        this.onClickCallback = onClickCallback;
    }

    public IObservable<Unit> LoadEndObservable()
    {
        return Observable.Zip(loadEndObservable, animationEndObservable, (l, a) => Unit.Default);
    }

    protected virtual IObservable<List<InAppProduct>> LoadProductList ()
    {
        return Observable.Create<List<InAppProduct>> (observer => {
            // Emits the list and completes. If the view was destroyed before the callback, the
            // observable neither emits nor completes. Because it returns Disposable.Empty,
            // unsubscribing does not cancel the request.
            InAppPurchase.ProductList(delegate(List<InAppProduct> list) {
                if (AlreadyDestroyed()) {
                    return;
                }
                observer.OnNext(list);
                observer.OnCompleted();
            });
            return Disposable.Empty;
        });
    }

    protected virtual IObservable<Unit> LoadSaleOpr()
    {
        return Observable.Create<Unit>(observer => {
            // A failed request is passed on to the observer as an error.
            Api.OprApi.UpdateSale()
            .Done(delegate(Model.Opr opr) {
                // Operation data is refreshed in the scene before subscribers hear that loading
                // finished.
                SceneController.Current.OnUpdatedOperationData();
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            })
            .Fail(delegate {
                observer.OnError(new Exception("UpdateSale failed"));
            });
            return Disposable.Empty;
        });
    }

    protected override void OnAppear ()
    {
        base.OnAppear ();
        // Each appearance supplies one animation signal to the Zip in LoadEndObservable.
        animationEndObservable.OnNext(Unit.Default);
    }
}

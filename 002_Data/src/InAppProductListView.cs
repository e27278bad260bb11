/*
 * Lists up to six normal crystal products once the store list and the sale operation data have
 * loaded, or shows a buy-stop message once the current time has reached Game.Config.BuyStopTime.
 * Start chooses between the two paths. The _Initialize coroutine waits for both loads, builds the
 * contents with CreateProducts and signals loadEndObservable, which CrystalChargeView waits on to
 * unlock its tabs. First-crystal sales swap a product for its sale version, and for users not over
 * 20 any product that would exceed their monthly limit is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class InAppProductListView : ProductListView
{
    [SerializeField] private GameObject loadingIcon = null;
    [SerializeField] private GameObject noItemLabel = null;
    [SerializeField] private UILabel stopLabel = null;
    [SerializeField] private Prefab contentPrefab = null;
    [SerializeField] private UIGrid grid = null;

    private const int MaxItem = 6;
    private bool isTimeSale;

    void Start ()
    {
        if (GameTime.Now < Game.Config.BuyStopTime) {
            stopLabel.gameObject.SetActive (false);
            StartCoroutine(_Initialize());
        } else {
            stopLabel.gameObject.SetActive (true);
            string format;
            // The format depends on how precise the stop time is: 00:00 uses the plain format,
            // 15:00 the hour format, and 15:30 the hour-and-minute format.
            if (Game.Config.BuyStopTime.Hour == 0 && Game.Config.BuyStopTime.Minute == 0) {
                format = Localization.Get("CrystalCharge.BuyStop.Format");
            } else if (Game.Config.BuyStopTime.Minute == 0) {
                format = Localization.Get("CrystalCharge.BuyStop.FormatHour");
            } else {
                format = Localization.Get("CrystalCharge.BuyStop.FormatHourMinute");
            }
            var time = Game.Config.BuyStopTime.ToString(format);
            stopLabel.text = Localization.Format("CrystalCharge.BuyStop", time);
        }
    }

    /// <summary>
    /// Must be called before the list is built, because CreateProducts reads the flag.
    /// </summary>
    public void SetTimeSale()
    {
        isTimeSale = true;
    }

    private IEnumerator _Initialize ()
    {
        // 商品ロード
        LoadingIcon.InstantiateTo(loadingIcon);
        List<InAppProduct> products = null;
        // The callback only stores the list, and the loop below polls each frame until it arrives.
        // If the view is destroyed first, products stays null and the coroutine stops with the
        // object.
        InAppPurchase.ProductList (delegate(List<InAppProduct> list) {
            if (AlreadyDestroyed()) {
                return;
            }
            products = list;
        });

        while (products == null) {
            yield return null;
        }

        // 0個だったら終わり
        if (products.Count == 0) {
            DisableSale ();
            yield break;
        }

        // Operationロード
        bool loaded = false;
        // Only the Done callback sets loaded, so the coroutine waits until the sale data has been
        // updated.
        Api.OprApi.UpdateSale().Done(delegate(Model.Opr opr) {
            SceneController.Current.OnUpdatedOperationData();
            loaded = true;
        });
        while (!loaded) {
            yield return null;
        }

        // リスト生成に必要なデータがあるか確認
        if(Game.Opr.timeSales == null) {
            DisableSale ();
            yield break;
        }

        // リスト生成
        CreateProducts(products);
        Util.DeleteAllChildren (loadingIcon.transform);
        // Only this path signals loadEndObservable; both DisableSale exits return without it.
        loadEndObservable.OnNext(Unit.Default);
    }

    private void CreateProducts(List<InAppProduct> products)
    {
        int cnt = 0;
        foreach (InAppProduct temp in products)
        {
            // 以前の商品の場合は無視
            Model.MstInAppProduct mstProduct = Model.MstInAppProduct.FindByProductID(temp.productId);
            if (!mstProduct.IsNormalProduct) {
                continue;
            }

            OprFirstCrystalSale sale = OprFirstCrystalSale.FindByBeforeProductId(temp.productId);
            OprFirstCrystalSale appliedSale = null;
            InAppProduct product = temp;
            // If the user's first-crystal sale for this product is active and the store also
            // returned the after-sale product, that product replaces the current one and its
            // master price is used. Otherwise the original product stays.
            if (sale != null && Game.User.IsFirstCrystalSaleActive(sale.afterProductId)) {
                InAppProduct changeSaleProduct = products.Find(p => p.productId == sale.afterProductId);
                if (changeSaleProduct != null) {
                    product = changeSaleProduct;
                    appliedSale = sale;
                    mstProduct = Model.MstInAppProduct.FindByProductID(sale.afterProductId);
                }
            }

            var content = Util.InstantiateTo<CrystalChargeContent> (grid.gameObject, contentPrefab);
            content.Initialize (product, appliedSale, this.onClickCallback);
            int price = mstProduct.Price;
            // Zero-padded price names compare in price order as strings; for example, 480 becomes
            // 00000480.
            content.name = string.Format("{0:00000000}", price);
            // For users not over 20, a product is disabled when this month's spending plus its
            // price exceeds their limit. With a limit of 5000 and 4500 already spent, a product
            // priced 1000 is disabled.
            if (age != AgeVerificationView.Age.Over20
                && AgeVerificationView.PurchaseLimit (age) < monthTotalPrice + price) {
                content.SetEnable (false);
            }
            // Only created contents count toward MaxItem, so skipped products do not use up any of
            // the six slots.
            cnt++;

            if (cnt == MaxItem) {
                break;
            }
        }

        // The 185 cell height applies only when SetTimeSale was called.
        if (isTimeSale) {
            grid.cellHeight = 185f;
        }
        grid.Reposition ();
    }

    private void DisableSale()
    {
        Util.DeleteAllChildren (loadingIcon.transform);
        noItemLabel.SetActive (true);
    }
}

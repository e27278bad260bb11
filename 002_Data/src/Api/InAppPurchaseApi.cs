/*
 * Wraps the in-app purchase endpoints: two reads that send unity=1 and a platform name, and a
 * dispense call that posts a form built by the caller. Both error handlers given to Request return
 * true on a timed-out response without calling back, and otherwise forward the failure and return
 * false.
 */
using System;
using System.Collections.Generic;
using ZaldeTia;
using UnityEngine;

namespace Api
{
    public class InAppPurchaseApi : ServerApi
    {
        private static string path = "/in_app_purchase";

        public InAppPurchaseApi()
        {
        }

        public static void DummyProducts(Action<List<InAppProduct>> onSuccess, Action<string> onFakeVendorError)
        {
            var param = new WWWForm();
            param.AddField("unity", "1");
            // DummyProducts fixes the platform to dummy, while ProductIds takes it from the
            // caller.
            param.AddField("platform", "dummy");
            Request(path + "/dummy_products.json", HTTPMethods.Get, param, onSuccess, null, res =>
            {
                if (res.TimedOut)
                {
                    return true;
                }

                if (onFakeVendorError != null)
                {
                    onFakeVendorError(res.DataAsText);
                }

                return false;
            });
        }

        public static void ProductIds(string platform, Action<string[]> onSuccess)
        {
            var param = new WWWForm();
            param.AddField("unity", "1");
            param.AddField("platform", platform);
            Request(path, HTTPMethods.Get, param, onSuccess);
        }

        public static void Dispense(WWWForm param, Action<InAppPurchase.ServerReceipt> onSuccess,
            Action<HTTPErrorResponse> onError)
        {
            // Posts the caller's form to dispense.json; the error handler mirrors DummyProducts
            // but passes the whole HTTPErrorResponse instead of its text.
            Request(path + "/dispense.json", HTTPMethods.Post, param, onSuccess, null, res =>
            {
                if (res.TimedOut)
                {
                    return true;
                }

                if (onError != null)
                {
                    onError(res);
                }

                return false;
            }, true);
        }
    }
}

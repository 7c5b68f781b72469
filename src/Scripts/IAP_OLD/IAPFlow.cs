/*
 * Drives a store purchase for a package as a chain of coroutines. BuyPackage loads payment info
 * from the server, builds licence entries from the first payment type and passes the first entry
 * to CreateOrder. CreateOrder requests an order id and starts the store purchase. The store's
 * state callback then either closes the order with the receipt on iPhone or posts the pay result.
 * ShowPurchaseResult hides the spinner and either shows a failure dialog or invokes the success
 * callback. OnSuccess and IAPManager.CurrentOrderID carry state across these steps, so only one
 * purchase should run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Purchase;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public static class IAPFlow
    {
        /// <summary>
        /// Set by each BuyPackage call and read only in ShowPurchaseResult after the server
        /// replies, so a second purchase started before the first finishes replaces it.
        /// </summary>
        private static Action OnSuccess;

        /// <summary>
        /// Delegate for IAPManager_OnStateChanged, created on first use and reused for every later
        /// subscription.
        /// </summary>
        private static IAPManager.IAPResult onStateChanged01;
        /// <summary>
        /// Used to unsubscribe; both fields wrap the same static method, so delegate equality lets
        /// it remove the handler added through onStateChanged01.
        /// </summary>
        private static IAPManager.IAPResult onStateChanged02;

        /// <summary>
        /// Coroutine that the caller must run, for example through StartCoroutine. The spinner
        /// shown here is hidden by the failure branches and by ShowPurchaseResult.
        /// </summary>
        public static IEnumerator BuyPackage(string packageId, Action onSuccess)
        {
            OnSuccess = onSuccess;
            Debug.Log("GetPaymentInfo");
            bool isSuccess = false;
            var paymentReceiver = new PackagePaymentReceiver(packageId);
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
            // isSuccess is written by the load callback, so it is meaningful only after this yield
            // completes.
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { paymentReceiver }, 1f, DataLoadingType.New, (success) => { isSuccess = success; }));

            Debug.Log("Create Licence Selector");
            // Shows the unavailable dialog when loading failed, the server offered no payment
            // types, or the store is not initialized yet.
            if (isSuccess && paymentReceiver.Result.paymentTypes.Count > 0 && IAPManager.Instance.IsInitialized)
            {
                List<LicenceInfo> licences = new List<LicenceInfo>();
                // Only the first payment type is read, and each period uses its first vendor for
                // availability, ids and price.
                foreach (ValidityPeriod period in paymentReceiver.Result.paymentTypes[0].validityPeriods)
                {
                    licences.Add(new LicenceInfo()
                    {
                        isAvailable = IAPManager.Instance.CheckIsAvailable(period.vendors[0].itemId),
                        optionId = period.optionId,
                        duration = period.validDays,
                        price = GetPrice(period),
                        venderId = period.vendors[0].venderId,
                        productId = period.vendors[0].itemId
                    });
                }
                // The order is created for the first licence only.
                yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CreateOrder(packageId, licences[0]));
            }
            else
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();

                string msg = LocalizationManager.GetString("talkingPetsUI", "iap_purchase_not_available");
                Dialog.ShowMessageDialog(msg, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                });
            }
        }

        /// <summary>
        /// Asks the server for an order for the chosen option and vendor, then starts the store
        /// purchase for the licence's product id.
        /// </summary>
        private static IEnumerator CreateOrder(string pkg, LicenceInfo licInfo)
        {
            IAPManager iapManager = IAPManager.Instance;
            bool isSuccess = false;

            var orderReceiver = new OrderReceiver(pkg, licInfo.optionId, licInfo.venderId);
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { orderReceiver }, 1f, DataLoadingType.New, (success) => { isSuccess = success; }));

            if (isSuccess)
            {
                // Stored on the manager so PayResultCoroutine and CloseOrderCoroutine can report
                // against this order once the store callback arrives.
                iapManager.CurrentOrderID = orderReceiver.Result.orderId;
                // Subscribing before BuyProduct puts the handler in place whenever the store
                // reports.
                iapManager.OnIAPStateChanged += onStateChanged01 ?? (onStateChanged01 = IAPManager_OnStateChanged);
                iapManager.BuyProduct(licInfo.productId);
            }
            else
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();

                Debug.Log("Order request failed\nPurchase canceled");
            }
        }

        /// <summary>
        /// Store callback for the purchase started in CreateOrder. A processed purchase on iPhone
        /// is closed with the receipt, and on any other platform the pay result is posted instead.
        /// Failed shows the fail dialog, and any other result only unsubscribes.
        /// </summary>
        private static void IAPManager_OnStateChanged(PurchaseResult result, string receipt)
        {
            Debug.Log("IAPManager_OnStateChanged "+result);
            if (result == PurchaseResult.Processed && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(CloseOrderCoroutine(receipt));
            }
            else if (result == PurchaseResult.Processed && Application.platform == RuntimePlatform.Android)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PayResultCoroutine(result));
            }
            else if (result == PurchaseResult.Processed)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PayResultCoroutine(result));
            }
            else if (result == PurchaseResult.Failed)
            {
                UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();

                string msg = LocalizationManager.GetString("talkingPetsUI", "iap_purchase_fail");
                Dialog.ShowMessageDialog(msg, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                });
            }
            // Unsubscribes after any result, so each purchase gets one callback, and the next
            // purchase subscribes again in CreateOrder.
            IAPManager.Instance.OnIAPStateChanged -= onStateChanged02 ?? (onStateChanged02 = IAPManager_OnStateChanged);
            Debug.Log("-= IAPManager_OnStateChanged");
        }

        /// <summary>
        /// The callers pass only Processed, so the status sent is "1". Load gets no callback here,
        /// so the result is read whether or not loading succeeded.
        /// </summary>
        private static IEnumerator PayResultCoroutine(PurchaseResult result)
        {
            var payResultReceiver = new PayResultReceiver(IAPManager.Instance.CurrentOrderID, result==PurchaseResult.Processed?"1":"0");
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { payResultReceiver }, 1f, DataLoadingType.New, null));
            ShowPurchaseResult(payResultReceiver.Result.result, payResultReceiver.Result.errorDescription);
        }

        private static IEnumerator CloseOrderCoroutine(string receipt)
        {
            // The sandbox flag sent with the receipt is true only when the IAP setting is
            // EnabledWithSandbox.
            bool sandbox = AppConfig.Instance.IAP == AppConfig.IAPSettings.EnabledWithSandbox;
            Debug.Log("CloseOrderCoroutine - Started");
            var closeOrderReceiver = new CloseOrderReceiver(IAPManager.Instance.CurrentOrderID, sandbox, receipt);
            yield return UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { closeOrderReceiver }, 1f, DataLoadingType.New, null));
            ShowPurchaseResult(closeOrderReceiver.Result.result, closeOrderReceiver.Result.errorDescription);
        }
        
        /// <summary>
        /// Any result other than exactly "Fail", null included, counts as success and invokes
        /// OnSuccess if one was set.
        /// </summary>
        private static void ShowPurchaseResult(string result, string reason = null)
        {
            Debug.Log("ShowResult - "+result);
            Debug.Log(reason);

            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();

            if (result=="Fail")
            {
                string msg = LocalizationManager.GetString("talkingPetsUI", "iap_purchase_fail");
                Dialog.ShowMessageDialog(msg, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => {
                    UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                });
            }
            else
            {
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
        }

        /// <summary>
        /// For Apple Store and Google Play vendors the price comes from the store by item id. Other
        /// vendors use the server's price string.
        /// </summary>
        private static string GetPrice(ValidityPeriod period)
        {
            if (period.vendors[0].venderName == "Apple Store" || period.vendors[0].venderName == "Google Play")
            {
                return IAPManager.Instance.GetPurchasePrice(period.vendors[0].itemId);
            }

            return period.price;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using System.Collections.Generic;
using System;
using Dramevio.Common.Localization;

namespace Dramevio.PreSchool.UI
{
    public class IAPWidget : AnimatedWindow
    {
        [SerializeField] private List<Button> _buttons = new List<Button>();

        private string _currentPackage = String.Empty;
        
        private bool IsSandbox
        {
            get
            {
                #if UNITY_EDITOR
                return true;
                #else
                return false;
                #endif
            }
        }

        public void Init(string packageId, List<LicenceInfo> licsInfo)
        {
            _currentPackage = packageId;
            for (int i=0;i< _buttons.Count; i++)
            {       
                if (i >= licsInfo.Count)
                {
                    _buttons[i].gameObject.SetActive(false);
                    continue;                    
                }
                else
                {
                    _buttons[i].gameObject.SetActive(true);
                }
                var title = _buttons[i].GetComponentInChildren<Text>();
                if (title)
                { 
                    title.text = licsInfo[i].duration;
                }

                int temp = i;
                _buttons[i].onClick.RemoveAllListeners();
                _buttons[i].onClick.AddListener(() => OnClick(licsInfo[temp]));
            }
        }

        public void OnClick(LicenceInfo licInfo)
        {
            StartCoroutine(CreateOrder(licInfo));
        }

        private System.Collections.IEnumerator CreateOrder(LicenceInfo licInfo)
        {
            var iapManager = IAPManager.Instance;
            bool isSuccess = false;
            OrderReceiver orderReceiver = new OrderReceiver(_currentPackage, licInfo.optionId, licInfo.venderId);
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>() { orderReceiver }, 1, DataLoadingType.ByPostMethod, (success) => isSuccess = success));
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
            if (isSuccess)
            {
                iapManager.CurrentOrderID = orderReceiver.Result.orderId;
                iapManager.OnIAPStateChanged += IAPManager_OnStateChanged;
                iapManager.BuyProduct(licInfo.productId);
            }
            else
            {
                Debug.Log("Order request failed" + "\nPurchase canceled");
            }
        }

        private void IAPManager_OnStateChanged(PurchaseResult result, string receipt)
        {
            Debug.Log("IAPManager_OnStateChanged " + result);
            if (result == PurchaseResult.Success)
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                    CoroutinesManager.Instance.StartCoroutine(CloseOrderCoroutine(receipt));
                else if (Application.platform == RuntimePlatform.Android)
                    CoroutinesManager.Instance.StartCoroutine(PayResultCoroutine(result));
                else
                    CoroutinesManager.Instance.StartCoroutine(PayResultCoroutine(result));

            } else if (result == PurchaseResult.Failed)
            {
                var title = LocalizationManager.GetString("talkingPetsUI", "purchase_fail");
                Dialog.ShowMessageDialog(title, string.Empty, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => App.Instance.WindowManager.HideWindow(null));
            }

            IAPManager.Instance.OnIAPStateChanged -= IAPManager_OnStateChanged;
            Debug.Log("-= IAPManager_OnStateChanged");
        }
        private System.Collections.IEnumerator PayResultCoroutine(PurchaseResult result)
        {
            var receiver = new PayResultReceiver(IAPManager.Instance.CurrentOrderID, result == PurchaseResult.Success ? "1" : "0"); //1 - success 0 - failure

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>() { receiver }, 1, DataLoadingType.ByPostMethod));
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();

            ShowPurchaseResult(receiver.Result.result, receiver.Result.errorDescription);
        }

        private System.Collections.IEnumerator CloseOrderCoroutine(string receipt)
        {
            Debug.Log("CloseOrderCoroutine - Started");

            var receiver = new CloseOrderReceiver(IAPManager.Instance.CurrentOrderID, IsSandbox, receipt);

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            yield return CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>() { receiver }, 1, DataLoadingType.ByPostMethod));
            App.Instance.WindowManager.CurrentLoadingSpin.Hide();

            ShowPurchaseResult(receiver.Result.result, receiver.Result.errorDescription);
        }

        private void ShowPurchaseResult(string result, string reason = null)
        {
            Debug.Log("ShowResult - " + result);
            Debug.Log("Error Description - " + reason);

            var ok = CommonLocalization.Ok;

            if (result != "Fail")
            {
                var title = LocalizationManager.GetString("talkingPetsUI", "purchase_success");
                Dialog.ShowMessageDialog(title, string.Empty, Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () => App.Instance.WindowManager.HideWindow(null));
            }
            else
            {
                var title = LocalizationManager.GetString("talkingPetsUI", "purchase_fail");
                Dialog.ShowMessageDialog(title, string.Empty, Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => App.Instance.WindowManager.HideWindow(null));
            }
        }
    }
}

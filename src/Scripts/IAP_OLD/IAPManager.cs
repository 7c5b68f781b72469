using Billing;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>In-app purchases through the device store (billing stand-in in stubs/Plugins/Billing: every purchase unpaid).</summary>
    public class IAPManager : MonoBehaviour
    {
        public delegate void IAPResult(PurchaseResult result, string receipt);

        public event IAPResult OnIAPStateChanged;

        public static IAPManager Instance
        {
            get { return UnitySingleton<App>.Instance.GetComponent<IAPManager>(); }
        }

        public string CurrentOrderID { get; set; }

        public bool IsInitialized { get; private set; }

        private void Awake()
        {
            IsInitialized = true;
        }

        public static bool IsIAPExists(string productId)
        {
            return Store.Products.ContainsKey(productId);
        }

        public bool CheckIsAvailable(string productId)
        {
            return IsIAPExists(productId);
        }

        public string GetPurchasePrice(string productId)
        {
            string price;
            return Store.Products.TryGetValue(productId, out price) ? price : string.Empty;
        }

        public void BuyProduct(string productId)
        {
            Store.Purchase(productId, (paid, receipt) =>
            {
                if (OnIAPStateChanged != null)
                    OnIAPStateChanged(paid ? PurchaseResult.Success : PurchaseResult.Failed, receipt);
            });
        }
    }
}

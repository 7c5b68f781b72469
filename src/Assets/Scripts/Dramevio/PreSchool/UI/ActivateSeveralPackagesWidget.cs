using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.License;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    /// <summary>A licence key for N of several packages: one row per package, up to N selected, Activate binds the key to them.</summary>
    public class ActivateSeveralPackagesWidget : AnimatedWindow
    {
        public class PackagePurchaseData
        {
            public readonly string PackageId;
            public readonly int Duration;

            public PackagePurchaseData(string packageId, int duration)
            {
                PackageId = packageId;
                Duration = duration;
            }
        }

        [SerializeField] private ActivatePackageController _rowTemplate;
        [SerializeField] private Transform _rowsContainer;
        [SerializeField] private Button _activateButton;

        private readonly List<ActivatePackageController> _rows = new List<ActivatePackageController>();
        private string _licenseKey;
        private int _validNum;

        public void Init(string licenseKey, List<PackagePurchaseData> packages, int validNum)
        {
            _licenseKey = licenseKey;
            _validNum = validNum;
            foreach (var row in _rows)
                Destroy(row.gameObject);
            _rows.Clear();
            foreach (var package in packages)
            {
                var row = Instantiate(_rowTemplate, _rowsContainer);
                row.gameObject.SetActive(true);
                row.Init(package.Duration, package.PackageId, App.Instance.MapModel.GetPackage(package.PackageId).Name);
                row.SetUnselectedState();
                row.OnSelectionChanged = OnSelectionChanged;
                _rows.Add(row);
            }
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            int selected = _rows.Count(r => r.GetState() == ActivatePackageController.State.Selected);
            foreach (var row in _rows)
                row.EnableSelection(selected < _validNum);
            _activateButton.interactable = selected == _validNum;
        }

        public void OnActivateBtnClick()
        {
            var packages = _rows.Where(r => r.GetState() == ActivatePackageController.State.Selected).Select(r => r.PackageID).ToList();
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
            {
                new ActivateLicense2Receiver(_licenseKey, packages, response => OnActivated(response, packages))
            }, DataLoadingType.NoCache, isLoaded => App.Instance.WindowManager.CurrentLoadingSpin.Hide()));
        }

        private void OnActivated(ActivateLicense2Response response, List<string> packages)
        {
            bool success = response.Result == "Success";
            AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(success), "Several", packages);
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", success ? "activate_license_success" : "activate_license_error"),
                success ? Dialog.WindowStyle.Blue : Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                {
                    if (success)
                        App.Instance.WindowManager.RemoveLastWindowsInStack(1000);
                    App.Instance.WindowManager.HideWindow(null);
                });
        }
    }
}

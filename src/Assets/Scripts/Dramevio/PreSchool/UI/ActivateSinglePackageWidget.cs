using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.License;
using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    /// <summary>A licence key for one package: shows the package row with its days, Activate binds the key to it.</summary>
    public class ActivateSinglePackageWidget : AnimatedWindow
    {
        [SerializeField] private ActivatePackageController _package;

        private string _licenseKey;
        private string _packageId;

        public void Init(string licenseKey, string packageId, string duration)
        {
            _licenseKey = licenseKey;
            _packageId = packageId;
            int days;
            if (!int.TryParse(duration, out days))
                Debug.LogError("cannot parse package duration");
            _package.Init(days, packageId, App.Instance.MapModel.GetPackage(packageId).Name);
            _package.SetSelectedState();
            _package.DisableSelection();
        }

        public void OnActivateBtnClick()
        {
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
            {
                new ActivateLicense2Receiver(_licenseKey, new List<string> { _packageId }, OnActivated)
            }, DataLoadingType.NoCache, isLoaded => App.Instance.WindowManager.CurrentLoadingSpin.Hide()));
        }

        private void OnActivated(ActivateLicense2Response response)
        {
            bool success = response.Result == "Success";
            AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(success), "Single", new List<string> { _packageId });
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

/*
 * Takes a typed license key and activates it on the server. The reply either reports an error,
 * confirms activation, or returns a package list. That list is routed to a single-package window,
 * a direct all-packages request through ActivateAllPackeges, or a several-packages window. A
 * spinner covers each request, and analytics get a start event and an outcome event.
 */
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Common.Requests.License;
using System.Linq;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;
using Dramevio.Common.Localization;
using Dramevio.PreSchool;

namespace Dramevio.PreSchool.UI
{
    public class InputLicenseWidget : AnimatedWindow
    {

        /// <summary>
        /// Package the window was opened for. It is empty when none was given, and then a
        /// one-package reply can fill it in.
        /// </summary>
        private string _purchasedPackageID = string.Empty;

        [SerializeField] private UnityEngine.UI.InputField _licenseInputField;

        public override void Show()
        {
            // Clears any key left from a previous opening.
            _licenseInputField.text = string.Empty;
            base.Show();
        }

        public void Init(string packageID)
        {
            _purchasedPackageID = packageID;
        }

        public void OnSubmitBtnClick()
        {
            // The key is captured here, so the reply handler and the windows it opens get the
            // submitted value.
            var licenseKey = _licenseInputField.text;

            System.Action<ActivateLicenseResponse> onLoaded = responseData =>
            {
                // Any Fail other than error code "10" is reported and shown as a license that
                // doesn't exist.
                if (responseData.Result == "Fail")
                {
                    if (responseData.ErrorCode == "10") // означает что ключ уже использован
                    {

                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(false, responseData.ErrorCode, "License is already used"));

                        ShowErrorMessageDialog("activate_license_error_license_used");
                    }
                    else
                    {
                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(false, responseData.ErrorCode, "License is not exists"));

                        ShowErrorMessageDialog("activate_license_error_license_not_exist");
                    }
                }
                else if (responseData.Result == "WaitForContinue")
                {
                    // With no package chosen up front, a reply valid for one package that lists
                    // exactly one package adopts it, so the single-package branch below can match.
                    if (string.IsNullOrEmpty(_purchasedPackageID) && responseData.ValidNum == "1" && responseData.Packages.Count == 1)
                    {
                        _purchasedPackageID = responseData.Packages[0].PackageId;
                    }

                    // Null when the reply doesn't list the chosen package, which rules out the
                    // single-package branch.
                    var sentPackageHasLicense = responseData.Packages.Find(p => p.PackageId == _purchasedPackageID);

                    int allowedTotalPackCount = 0;

                    // For old users this is the map model's package count; otherwise it counts
                    // packages whose visibility isn't VisibleForOldUsers. With 10 packages and 2
                    // of them old-user-only, a new user gets 8.
                    if (AppSettings.Instance.UserProfile.IsOldUser)
                    {
                        allowedTotalPackCount = App.Instance.MapModel.GetPackagesCount;
                    }
                    else
                    {
                        foreach (var packageIndex in App.Instance.MapModel.PackagesList)
                        {
                            var visibilitySettings = AppConfig.Instance.GetPackageVisibilitySettings(packageIndex);
                            if (visibilitySettings.Visibility != AppConfig.PackageVisibility.VisibleForOldUsers)
                            {
                                allowedTotalPackCount++;
                            }
                        }
                    }

                    int activPackCount = responseData.Packages.Count;

                    // A reply naming any package the game doesn't know is treated as a missing
                    // license, before the other branches are tried.
                    var isGamePackContainsLicensePacks = GameHasPkgIds(responseData.Packages);

                    if (!isGamePackContainsLicensePacks)
                    {

                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(false, responseData.Result, "Game doesn't contain packages from license"));

                        ShowErrorMessageDialog("activate_license_error_license_not_exist");
                    }
                    else if (responseData.ValidNum == "1" && sentPackageHasLicense != null)
                    {

                        // The single-package window gets the key, the package id and the raw
                        // duration string, and finishes activation itself.
                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(true));

                        var dl = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowActivateSinglePackage, true) as ActivateSinglePackageWidget;
                        dl.Init(licenseKey, sentPackageHasLicense.PackageId, sentPackageHasLicense.Duration);
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    }
                    else if (activPackCount == allowedTotalPackCount && string.IsNullOrEmpty(responseData.ValidNum))
                    {
                        // когда не указывалость ValidNum, но был прислан ключ на все паки.
                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(true));

                        // This sends a second request that reports its own analytics and hides the
                        // spinner when it completes.
                        ActivateAllPackeges(responseData);
                    }
                    else // продлеваем pack,pack,pack... то количество, которое пришло в ответе...
                    {

                        AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(true));

                        List<ActivateSeveralPackagesWidget.PackagePurchaseData> data = new List<ActivateSeveralPackagesWidget.PackagePurchaseData>();
                        foreach (var pck in responseData.Packages)
                        {
                            // Durations that don't parse are logged and passed as 0, so the rest
                            // of the list still reaches the window.
                            var dur = 0;
                            if (!int.TryParse(pck.Duration, out dur))
                            {
                                Debug.LogError("cannot parse package duration");
                            }
                            data.Add(new ActivateSeveralPackagesWidget.PackagePurchaseData(pck.PackageId, dur));
                        }


                        var dl = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowActivateSeveralPackage, true) as ActivateSeveralPackagesWidget;
                        // ValidNum is converted to int and handed to the window along with the
                        // list.
                        dl.Init(licenseKey, data, System.Convert.ToInt32(responseData.ValidNum));
                        App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    }
                }
                else if (responseData.Result == "Success")
                {

                    AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(true));

                    // The window stack is closed only after the user confirms the dialog.
                    Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "activate_license_success"), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () =>
                    {
                        App.Instance.WindowManager.RemoveLastWindowsInStack(1000);
                        App.Instance.WindowManager.HideWindow(null);
                    });
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                }
            };

            // A start event with an argument-less template is sent before the request.
            AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate());

            // The reply arrives through onLoaded. The completion callback is empty, so hiding the
            // spinner is left to the onLoaded branches.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>()
            {
                new ActivateLicenseReceiver(licenseKey,
                    onLoaded)
            }, DataLoadingType.NoCache, isLoaded =>
            {

            }));

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
        }

        public void ActivateAllPackeges(ActivateLicenseResponse resp)
        {

            // Package ids from the first reply, in their order, are sent with the key to a second
            // activation request.
            List<string> packages = resp.Packages.Select(p => p.PackageId).ToList();

            // On success the window stack is closed after confirmation. Any other result shows an
            // error and hides only the top window.
            System.Action<ActivateLicense2Response> onLoaded = response =>
            {
                if (response.Result == "Success")
                {
                    AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(true), "All");

                    Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "activate_license_success"), Dialog.WindowStyle.Blue, Dialog.ButtonType.Ok, () =>
                    {
                        App.Instance.WindowManager.RemoveLastWindowsInStack(1000);
                        App.Instance.WindowManager.HideWindow(null);
                    });
                }
                else
                {
                    AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(false), "All");

                    Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "activate_license_error"), Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                    {
                        App.Instance.WindowManager.HideWindow(null);
                    });
                }
            };


            AnalyticsService.ActivateLicenseRequest(new AnalyticsService.RequestResultTemplate(), "All", packages);

            // The key is read again from the input field here, not from the value captured in
            // OnSubmitBtnClick.
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>()
            {
                new ActivateLicense2Receiver(_licenseInputField.text, packages, onLoaded)
            }, DataLoadingType.NoCache, isLoaded =>
            {
                // The spinner is hidden on completion, whatever the result.
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }));
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
        }

        /// <summary>
        /// Returns true when every listed package exists in the map model; an empty list gives
        /// true.
        /// </summary>
        private bool GameHasPkgIds(List<ActivateLicenseResponse.LicensePackage> pkgs)
        {
            var model = App.Instance.MapModel;
            foreach (var pkg in pkgs)
            {
                var packageModel = model.GetPackage(pkg.PackageId);
                if (packageModel == null)
                {
                    return false;
                }
            }
            return true;
        }

        public void OnGetLicenseKeyBtnClick()
        {
            App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowLicenseKeyRequest, true);
        }

        /// <summary>
        /// Shows a red error dialog for a localized message key and hides the spinner. The dialog's
        /// Ok hides the top window.
        /// </summary>
        private void ShowErrorMessageDialog(string messageKey)
        {
            Dialog.ShowMessageDialog(
                        LocalizationManager.GetString("talkingPetsUI", "error"),
                       LocalizationManager.GetString("talkingPetsUI", messageKey),
                        Dialog.WindowStyle.Red,
                        Dialog.ButtonType.Ok,
                        () =>
                        {
                            App.Instance.WindowManager.HideWindow(null);
                        });

            App.Instance.WindowManager.CurrentLoadingSpin.Hide();
        }

    }
}

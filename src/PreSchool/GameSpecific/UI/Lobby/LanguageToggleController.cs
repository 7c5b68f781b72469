/*
 * Keeps the language toggles in step with the stored language and switches the app language on a
 * tap. A tap builds a localization receiver for the new language and the precached dictionary ids.
 * If that receiver reports nothing to fetch, the language is applied at once. Otherwise a loading
 * spinner is shown while AppDataProvider.Load runs as a coroutine, and its callback logs the
 * result, applies the language and hides the spinner. Applying a language stores it, moves the
 * highlight and makes every FontLocalizedVariants in the scene refresh its font.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using Dramevio.Common.DataManagment.Receivers;


namespace Dramevio.PreSchool.UI
{    
    public class LanguageToggleController : MonoBehaviour
    {
        [SerializeField]
        private List<LanguageToggle> _toggles;

        public void OnEnable()
        {
            InitToggles();
        }

        public void ChangeLanguage(LanguageToggle toggle)
        {
            // Selecting the current language does nothing, so no data is requested.
            if (toggle.TargetLanguage == AppSettings.Instance.UserSettings.Language)
                return;
            
            var localizationReceiver = new LocalizationReceiver(toggle.TargetLanguage.ToString(),
                                                                false,
                                                                AppSettings.Instance.PrecachedDictionaries
                                                                        .Select(d => d.DictionaryId)
                                                                        .ToArray());

            if (localizationReceiver.IsReceivingSkipped)
            {
                SetLanguage(toggle);
                return;
            }

            AnalyticsService.PushSyncRequestAnalyticsData("Get Localization");

            List<IReceiver> receivers = new List<IReceiver> { localizationReceiver };
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            // SetLanguage runs in the callback whatever isLoaded is, so the setting changes even
            // when loading fails; only the analytics record carries the outcome.
            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.Update, (bool isLoaded) => 
            {
                AnalyticsService.GetLocalizationRequest(new AnalyticsService.RequestResultTemplate(isLoaded));

                SetLanguage(toggle);
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();
            }));
        }

        private void InitToggles()
        {
            DisableAllImages();

            var toggleFromSettings = _toggles.Find(x => x.TargetLanguage == AppSettings.Instance.UserSettings.Language);
            ToggleLanguage(toggleFromSettings);
        }

        private void DisableAllImages()
        {
            foreach (var toggle in _toggles)
                toggle.Toggle(false);
        }

        private void ToggleLanguage(LanguageToggle toggle)
        {
            toggle.Toggle(true);
        }

        private void SetLanguage(LanguageToggle toggle)
        {
            AppSettings.Instance.UserSettings.Language = toggle.TargetLanguage;
            DisableAllImages();
            ToggleLanguage(toggle);

            // force fonts to update
            var locs = FindObjectsOfType<FontLocalizedVariants>();
            foreach (var loc in locs)
                loc.UpdateFont();
        }
    }
}

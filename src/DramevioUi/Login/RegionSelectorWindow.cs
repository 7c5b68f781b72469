/*
 * Lets the user pick a server region and saves the chosen region with its SPID. Awake fixes which
 * buttons are usable: Appdev and Buffer when AppConfig.Debug is set, the five public regions
 * otherwise. Each enable hides all buttons, shows and wires the usable ones, and preselects one
 * from the saved region, or from the user's language when the saved region is Other.
 * RegionButtonClick updates the highlight and the pending _region and _SPID, which
 * ConfirmButtonClick writes to AppSettings and saves. The static helpers reset app state and
 * produce the label for the current region.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AppSettings = Dramevio.Core.AppSettings;

namespace Dramevio.PreSchool.UI {
    public class RegionSelectorWindow : AnimatedWindow {
        [SerializeField] private RegionSelectorButton _chinaButton;
        [SerializeField] private RegionSelectorButton _japanButton;
        [SerializeField] private RegionSelectorButton _thailandButton;
        [SerializeField] private RegionSelectorButton _vietnamButton;
        [SerializeField] private RegionSelectorButton _worldButton;
        [SerializeField] private RegionSelectorButton _appdevButton;
        [SerializeField] private RegionSelectorButton _bufferButton;

        [Space]
        [SerializeField] private Button _confirmButton;

        /// <summary>
        /// _allButtons lists every button so OnEnable can hide them all. _regionButtons is the
        /// subset that is shown and wired for the current config.
        /// </summary>
        private List<RegionSelectorButton> _allButtons;
        private List<RegionSelectorButton> _regionButtons;

        /// <summary>
        /// Pending choice, written to AppSettings only in ConfirmButtonClick.
        /// </summary>
        private string _SPID;
        private AppSettings.Regions _region;

        void Awake() {
            _allButtons = new List<RegionSelectorButton> {
                _appdevButton, _bufferButton, _chinaButton, _japanButton, _thailandButton, _vietnamButton, _worldButton
            };

            if (AppConfig.Instance.Debug) {
                _regionButtons = new List<RegionSelectorButton> {
                    _appdevButton, _bufferButton,
                };
            }
            else {
                _regionButtons = new List<RegionSelectorButton> {
                    _chinaButton, _japanButton, _thailandButton, _vietnamButton, _worldButton
                };
            }
        }

        void OnEnable() {
            foreach (var button in _allButtons) {
                button.gameObject.SetActive(false);
            }

            foreach (var button in _regionButtons) {
                button.gameObject.SetActive(true);
                button.onRegionButtonClick = RegionButtonClick;
            }

            // Added on each enable and removed with RemoveAllListeners in OnDisable, so the
            // listener is not registered twice.
            _confirmButton.onClick.AddListener(ConfirmButtonClick);

            // In debug mode a saved Buffer region selects the Buffer button and any other saved
            // region falls back to Appdev. In normal mode, saved regions without their own case
            // fall back to the world button.
            if (AppSettings.Instance.Region != AppSettings.Regions.Other) {
                if (AppConfig.Instance.Debug) {
                    switch (AppSettings.Instance.Region) {
                        case AppSettings.Regions.Buffer:
                            RegionButtonClick(_bufferButton);
                            break;

                        default:
                            RegionButtonClick(_appdevButton);
                            break;
                    }
                } else {
                    switch (AppSettings.Instance.Region) {
                        case AppSettings.Regions.China:
                            RegionButtonClick(_chinaButton);
                            break;

                        case AppSettings.Regions.Japan:
                            RegionButtonClick(_japanButton);
                            break;

                        case AppSettings.Regions.Thailand:
                            RegionButtonClick(_thailandButton);
                            break;

                        case AppSettings.Regions.Vietnam:
                            RegionButtonClick(_vietnamButton);
                            break;

                        default:
                            RegionButtonClick(_worldButton);
                            break;
                    }
                }
            }
            else {
                // With no saved region, the language picks the default: ja_JP selects Japan and an
                // unlisted language selects the world button. In debug mode only zh_CN maps to
                // Buffer; everything else maps to Appdev.
                if (AppConfig.Instance.Debug) {
                    switch (AppSettings.Instance.UserSettings.Language) {
                        case LanguageCode.zh_CN:
                            RegionButtonClick(_bufferButton);
                            break;
                        default:
                            RegionButtonClick(_appdevButton);
                            break;
                    }
                } else {
                    switch (AppSettings.Instance.UserSettings.Language) {
                        case LanguageCode.zh_CN:
                            RegionButtonClick(_chinaButton);
                            break;

                        case LanguageCode.ja_JP:
                            RegionButtonClick(_japanButton);
                            break;

                        case LanguageCode.th_TH:
                            RegionButtonClick(_thailandButton);
                            break;

                        case LanguageCode.vi_VN:
                            RegionButtonClick(_vietnamButton);
                            break;

                        default:
                            RegionButtonClick(_worldButton);
                            break;
                    }
                }
            }
        }

        void OnDisable() {
            foreach (var button in _regionButtons) {
                button.onRegionButtonClick = null;
            }

            _confirmButton.onClick.RemoveAllListeners();
        }

        private void RegionButtonClick(RegionSelectorButton regionButton) {
            // Exactly one visible button ends up highlighted; the others get the disabled color
            // and a hidden checkmark.
            foreach (var button in _regionButtons) {
                button.SetActive(button == regionButton);
            }

            _region = regionButton.Region;

            // Maps the region to its SPID string; Japan, Vietnam, Thailand and Other share one
            // value. Any region not listed throws ArgumentOutOfRangeException, so a new enum value
            // needs a case here.
            switch (regionButton.Region) {
                case AppSettings.Regions.China:
                    _SPID = "1001";
                    break;

                case AppSettings.Regions.Appdev:
                    _SPID = "1003";
                    break;

                case AppSettings.Regions.Buffer:
                    _SPID = "1004";
                    break;

                case AppSettings.Regions.Japan:
                case AppSettings.Regions.Vietnam:
                case AppSettings.Regions.Thailand:
                case AppSettings.Regions.Other:
                    _SPID = "1108";
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Nothing reaches AppSettings until this runs, so the saved region and SPID change only on
        /// confirm.
        /// </summary>
        private void ConfirmButtonClick() {
            AppSettings.Instance.SPID = _SPID;
            AppSettings.Instance.Region = _region;
            AppSettings.Instance.Save();

            Hide();
        }

        /// <summary>
        /// Static so LoginTypeSelectorWindow can register it directly as a listener. It clears the
        /// window stack, the cached server, SPID and resource manifest info, the app cache and
        /// AppSettings. It then resets the loading picture index and loads LoadMainMenuScene.
        /// </summary>
        public static void OnRegionSelectButtonClick() {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            UnitySingleton<App>.Instance.WindowManager.ClearWindowStack();

            UnitySingleton<App>.Instance.SpidInfo = null;
            UnitySingleton<App>.Instance.ServerInfoExtended = null;
            ResourcesManifestManager.Manifest = null;
            App.ClearCache(true);

            AppSettings.Instance.Clear();
            // SPID is set to null explicitly after Clear.
            AppSettings.Instance.SPID = null;

            LoadingScreenNew.NextPictureIndex = 0;

            SceneManager.LoadScene("LoadMainMenuScene");
        }

        /// <summary>
        /// China, Japan, Thailand, Vietnam and Other use localized strings, while Appdev and Buffer
        /// use fixed labels. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static string RegionText() {
            string result = null;

            switch (AppSettings.Instance.Region) {
                case AppSettings.Regions.China:
                    result = LocalizationManager.GetString("talkingPetsUI", "select_region_wnd_china");
                    break;
                case AppSettings.Regions.Appdev:
                    result = "AppDev";
                    break;
                case AppSettings.Regions.Buffer:
                    result = "Buffer";
                    break;
                case AppSettings.Regions.Other:
                    result = LocalizationManager.GetString("talkingPetsUI", "select_region_wnd_other_countries");
                    break;
                case AppSettings.Regions.Thailand:
                    result = LocalizationManager.GetString("talkingPetsUI", "select_region_wnd_thailand");
                    break;
                case AppSettings.Regions.Vietnam:
                    result = LocalizationManager.GetString("talkingPetsUI", "select_region_wnd_vietnam");
                    break;
                case AppSettings.Regions.Japan:
                    result = LocalizationManager.GetString("talkingPetsUI", "select_region_wnd_japan");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }
    }
}

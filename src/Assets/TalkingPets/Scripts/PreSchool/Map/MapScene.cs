/*
 * Runs the map screen. DidLoad starts a coroutine that reads an optional MapSceneContext, starts
 * the map music and wires both back buttons. It then shows the loading screen, waits for the scene
 * data load, sets up the swipe camera, and finally hides the loading screen and releases input.
 * The back button depends on the swipe camera's mode: from a topic it packs the package back, and
 * from the package view it leaves for the main menu. When AppConfig.Instance.Debug is set, it
 * registers cheat buttons that shift a shared blocker time offset or move a package's learning
 * start date back on the server, and it unregisters them on destroy.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.Map
{
    public class MapScene : Scene
    {
        public const string SceneName = "map";

        /// <summary>
        /// Passed in NavigationContext.Params when navigating here. Load reads State, and the value
        /// Complete makes the map play the topic state change once loading ends.
        /// </summary>
        public class MapSceneContext
        {
            public BaseLesson.ResultState State;
        }

        [SerializeField]
        private Button _backButton_ToMap;
        [SerializeField]
        private Button _backButton_ToPackages;
        [SerializeField]
        private SwipeCamera _swipeCamera;

        public override void DidLoad(NavigationContext context)
        {
            base.DidLoad(context);

            // The loading runs as a coroutine, so DidLoad returns before any scene data is loaded.
            StartCoroutine(Load(context));
        }

        private void OnDestroy()
        {
            // This uses the same Debug condition under which Load registered the cheats.
            if (AppConfig.Instance.Debug)
            {
                UnRegisterCheats();
            }
        }

        private IEnumerator Load(NavigationContext context)
        {
            // This stays false unless the incoming context carries State Complete. Once true, it
            // is passed to the camera's Init and makes ShowTopicStateChanging run after the
            // loading screen hides.
            bool topicWasFirstCompleted = false;

            MapSceneContext mapContext = null;
            // A null context, or Params of another type, leaves mapContext null, and the camera's
            // Init then gets false as its first argument.
            if (context != null)
            {
                mapContext = context.Params as MapSceneContext;
                if (mapContext != null)
                {
                    if (mapContext.State == BaseLesson.ResultState.Complete)
                    {
                        topicWasFirstCompleted = true;
                    }
                    Debug.LogFormat("LevelContext State: {0}", mapContext.State);
                }
            }
            MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.MainMenuMapFunPlaylist);
            // Both buttons route to OnBackButton and discard its result; what a tap does depends
            // on the camera mode at tap time.
            _backButton_ToMap.onClick.AddListener(() => { OnBackButton(); });
            _backButton_ToPackages.onClick.AddListener(() => { OnBackButton(); });
            // The loading screen is shown before the data load so it covers it, and it is hidden
            // only after camera setup and the frame wait.
            App.Instance.WindowManager.CurrentLoadingScreen.Show();

            yield return StartCoroutine(AppDataProvider.LoadScene(this));

            // Cheats are registered only after LoadScene completes, so
            // RegisterActiovationDateCheat reads MapModel.PackagesList after that load.
            if(AppConfig.Instance.Debug)
            {
                RegisterCheats();
            }

            _swipeCamera.Init(mapContext != null, topicWasFirstCompleted);

            // Waits for 20 end-of-frame points before hiding the loading screen, so the camera has
            // run that many frames after Init while still covered.
            for (int i = 0; i < 20; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            App.Instance.WindowManager.CurrentLoadingScreen.Hide();
            if (topicWasFirstCompleted)
            {
                StartCoroutine(_swipeCamera.ShowTopicStateChanging());
            }

            // Input is released only at the end of the coroutine. That is after the loading screen
            // is hidden and after the topic animation has been started, though not necessarily
            // finished.
            App.Instance.InputBlocker.IsBlocked = false;
        }

        /// <summary>
        /// Acts only when the base class reports the back action as handled. In topic mode it packs
        /// the package; in package mode it plays the tap sound and leaves for the main menu after a
        /// delay, and both return true. Any other mode, or a false base result, returns false.
        /// </summary>
        public override bool OnBackButton()
        {
            if (base.OnBackButton())
            {
                if (_swipeCamera.CurrCameraMode == SwipeCamera.CameraMode.topic)
                {
                    StartCoroutine(_swipeCamera.PackPackage());
                    return true;
                }

                if (_swipeCamera.CurrCameraMode == SwipeCamera.CameraMode.package)
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                    StartCoroutine(OpenMainMenuDelayed());
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Disables the current EventSystem, when there is one, so no UI input is processed during
        /// the one-second wait after ShowOverload and before navigating.
        /// </summary>
        private IEnumerator OpenMainMenuDelayed()
        {
            if (UnityEngine.EventSystems.EventSystem.current)
            {
                UnityEngine.EventSystems.EventSystem.current.enabled = false;
            }

            ShowOverload();
            yield return new WaitForSeconds(1f);
            NavigationService.Navigate("MainMenuScene");
        }

        private void RegisterCheats()
        {
            // The package date buttons are registered first, then the time offset group.
            RegisterActiovationDateCheat();

            CheatsManager.RegisterButton("Blocker time offset/Get", () =>
            {
                LogTimeOffset();
            });


            CheatsManager.RegisterButton("Blocker time offset/+1 min", () =>
            {
                // Each button adds minutes to the shared GlobalCheats.BlockerTimeOffset and logs
                // the result; the +5 hours button adds 5 * 60 = 300.
                GlobalCheats.BlockerTimeOffset += 1;
                LogTimeOffset();
            });

            CheatsManager.RegisterButton("Blocker time offset/+5 min", () =>
            {
                GlobalCheats.BlockerTimeOffset += 5;
                LogTimeOffset();
            });

            CheatsManager.RegisterButton("Blocker time offset/+10 min", () =>
            {
                GlobalCheats.BlockerTimeOffset += 10;
                LogTimeOffset();
            });

            CheatsManager.RegisterButton("Blocker time offset/+60 min", () =>
            {
                GlobalCheats.BlockerTimeOffset += 60;
                LogTimeOffset();
            });

            CheatsManager.RegisterButton("Blocker time offset/+5 hours", () =>
              {
                  GlobalCheats.BlockerTimeOffset += 5 * 60;
                  LogTimeOffset();
              });

            CheatsManager.RegisterButton("Blocker time offset/Clear", () =>
            {
                // Clear resets the shared offset to zero minutes.
                GlobalCheats.BlockerTimeOffset = 0;
                LogTimeOffset();
            });
        }

        /// <summary>
        /// Reads the offset as minutes and shows the days part only at a day or more. For example,
        /// 1500 minutes is 1 day 1 hour and logs 1d:1h:00m, while 65 minutes logs 1h:05m.
        /// </summary>
        private void LogTimeOffset()
        {
            var currIntervale = System.TimeSpan.FromMinutes(GlobalCheats.BlockerTimeOffset);
            if (currIntervale.TotalDays >= 1)
                Debug.Log("TimeOffset = " + string.Format("{0:D1}d:{1:D1}h:{2:D2}m", (int)currIntervale.TotalDays, currIntervale.Hours, currIntervale.Minutes));
            else
                Debug.Log("TimeOffset = " + string.Format("{0:D1}h:{1:D2}m", currIntervale.Hours, currIntervale.Minutes));
        }

        private void UnRegisterCheats()
        {
            // These strings match the first path segment of every route registered by
            // RegisterCheats and RegisterActiovationDateCheat.
            CheatsManager.Unregister("Package activation date chage");
            CheatsManager.Unregister("Blocker time offset");
        }

        private void RegisterActiovationDateCheat()
        {
            var packageNum = 1;
            var subtractDays = new int[] { 1, 4, 5, 10 };
            // Only packages whose settings have SplitByDays get buttons: four per package, one for
            // each value in subtractDays.
            foreach (var packageId in App.Instance.MapModel.PackagesList)
            {
                var settings = AppConfig.Instance.GetPackageSettings(packageId);
                if (!settings.SplitByDays)
                {
                    continue;
                }

                string packageName = LocalizationManager.GetString("navigation", $"packageName{packageId}");
                foreach (var day in subtractDays)
                {
                    string route = $"Package activation date chage/New package {packageNum}      ({packageName})/Subtract {day} day(s)";
                    // The button lambda captures these per-iteration copies, so each button acts
                    // on its own package and day count.
                    int tmpDay = day;
                    string id = packageId;
                    CheatsManager.RegisterButton(route, () =>
                        {
                            var package = App.Instance.MapModel.GetPackage(id);
                            // A start date with a year below 2000 is treated as absent, and the
                            // button only logs an error.
                            if (package.StartLearningDate.Year < 2000)
                            {
                                Debug.LogError("Package StartLearningDate not exist");
                                return;
                            }

                            App.Instance.WindowManager.CurrentLoadingSpin.Show();
                            var packageProgress = new Dramevio.PreSchool.Network.LearningProgressReceiver();
                            // Subtracts from the date part only, so the time of day is dropped: a
                            // start at any hour on some day, minus 4 days, becomes midnight four
                            // days earlier.
                            var newDate = package.StartLearningDate.Date.AddDays(-tmpDay);
                            var timestampReceiver = new Network.UpdatePackageTimestampReceiver(newDate, Core.AppSettings.Instance.AuthSettings.UserID, package.Id);
                            Debug.LogWarningFormat("New Date for package({0}): {1}", package.Id, newDate);

                            // Loads the timestamp update and a progress receiver together from the
                            // progress server. The spinner is hidden in the callback whatever the
                            // outcome, and on failure an error dialog is shown whose Ok closes the
                            // window.
                            CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(new System.Collections.Generic.List<Common.DataManagment.IReceiver>() { timestampReceiver, packageProgress }, Common.DataManagment.DataLoadingType.PROGRESS_SERVER, (isSuccess) =>
                             {
                                 App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                                 if (isSuccess)
                                 {
                                 }
                                 else
                                 {
                                     Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"), LocalizationManager.GetString("talkingPetsUI", "error"),
                                                 Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => { App.Instance.WindowManager.HideWindow(); });
                                 }
                             }));
                        }
                    );
                }
            }
        }
    }
}

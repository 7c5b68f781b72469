/*
 * Loads the map scene behind a loading screen, starts the map music, and wires both back buttons
 * to one handler. Navigation context parameters of type MapSceneContext tell the camera whether it
 * came back from a lesson and whether that topic was just completed. The back handler walks one
 * level up: from a topic it packs the package, and from the package view it returns to the main
 * menu.
 */
using Dramevio.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dramevio.PreSchool.Map
{
    public class NewMapScene : Scene
    {
        [SerializeField]
        private Button _backButton_ToMap;
        [SerializeField]
        private Button _backButton_ToPackages;
        [SerializeField]
        private NewSwipeCamera _swipeCamera;

        public override void DidLoad(NavigationContext context)
        {
            base.DidLoad(context);

            StartCoroutine(Load(context));
        }
        void OnDestroy()
        {
        }

        private IEnumerator Load(NavigationContext context)
        {
            // This is true only when the params are a MapSceneContext whose State is Complete.
            bool topicWasFirstCompleted = false;
            MapSceneContext mapContext = null;

            if (context != null)
            {
                mapContext = context.Params as MapSceneContext;
                if (mapContext != null)
                {
                    if (mapContext.State == BaseLesson.ResultState.Complete)
                        topicWasFirstCompleted = true;
                    Debug.LogFormat("LevelContext State: {0}", mapContext.State);
                }
            }

            MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.MainMenuMapFunPlaylist);
            
            // Both buttons share one handler, which chooses its action from the camera mode.
            _backButton_ToMap.onClick.AddListener(() => OnBackButton());
            _backButton_ToPackages.onClick.AddListener(() => OnBackButton());
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Show();

            // Scene data is loaded before the camera Init, and Init receives whether a map context
            // exists plus the completion flag.
            yield return StartCoroutine(AppDataProvider.LoadScene(this));
            _swipeCamera.Init(mapContext != null, topicWasFirstCompleted);

            // Twenty end-of-frame waits pass before the loading screen is hidden.
            for (int i = 0; i < 20; i++)
                yield return new WaitForEndOfFrame();

            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingScreen.Hide();

            if (topicWasFirstCompleted)
                StartCoroutine(_swipeCamera.ShowTopicStateChanging());
        }

        public override bool OnBackButton()
        {
            // Topic mode packs the package, and package mode heads to the main menu. Any other
            // mode, or a false result from the base class, returns false.
            if (base.OnBackButton())
            {
                if (_swipeCamera.CurrCameraMode == NewSwipeCamera.CameraMode.topic)
                {
                    StartCoroutine(_swipeCamera.PackPackage());
                }
                else if (_swipeCamera.CurrCameraMode == NewSwipeCamera.CameraMode.package)
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap", false);
                    StartCoroutine(OpenMainMenuDelayed());
                }
                else
                    return false;

                return true;
            }

            return false;
        }

        private IEnumerator OpenMainMenuDelayed()
        {
            // The event system is disabled so no further input is taken during the half-second
            // wait before navigation.
            if (EventSystem.current)
                EventSystem.current.enabled = false;
            ShowOverload();
            yield return new WaitForSeconds(0.5f);
            NavigationService.Navigate("MainMenuScene");
        }

        public class MapSceneContext
        {
            public BaseLesson.ResultState State;
        }
    }
}

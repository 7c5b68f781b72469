/*
 * Runs the shared Vuforia ground-plane AR setup for lesson mini-games, which derived games drive
 * through the protected members. A derived game starts InitAR as a coroutine, which builds the AR
 * UI and AR root from Resources, starts Vuforia and subscribes to plane-finder hits and
 * tracker-start events. The Vuforia callbacks start the positional tracker and smart terrain and
 * then set _isARReady. The first automatic hit sets _isPlaneDetected and hides the hint, and
 * StartPlaneFinder re-arms that detection. Each interactive tap configures content positioning
 * once and is forwarded through onGroundTap. DeInitAR, also run from OnDestroy when AR is
 * supported, undoes the subscriptions and resets the shared state.
 */
using Dramevio.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

namespace Dramevio.PreSchool.AR
{
    public abstract class LessonARMiniGame : LessonMiniGame {
        /// <summary>
        /// Invoked by HandleInteractiveHit with each non-null interactive hit result; it is set to
        /// null in OnDestroy before DeInitAR runs.
        /// </summary>
        public Action<HitTestResult> onGroundTap;
        private const string _AR_ROOT_PATH = "AR/AR_Root";
        private const string _AR_UI_PATH = "AR/AR_UI";
        protected PlaneFinderBehaviour _planeFinder;
        protected AnchorBehaviour _planeAnchor;
        protected ContentPositioningBehaviour _contentPositioning;
        /// <summary>
        /// Becomes true in OnTrackerStarted, even if no positional tracker was found, and is reset
        /// by DeInitAR.
        /// </summary>
        protected bool _isARReady;
        /// <summary>
        /// Becomes true on the first automatic hit; StartPlaneFinder and DeInitAR set it back to
        /// false.
        /// </summary>
        protected bool _isPlaneDetected;
        private PositionalDeviceTracker _positionalDeviceTracker;
        private SmartTerrain _smartTerrain;
        private GameObject _arRoot;
        private GameObject _arUIGO;
        protected ARUIBase _arUIBase;
        private EventSystem _eventSystem;
        private GraphicRaycaster[] _graphicRayCasters;
        private PointerEventData _pointerEventData;
        public override string IntMode { get { return string.Empty; } }
        public override bool ShowTablet { get { return false; } }
        public override bool WinOnCancel { get { return true; } }
        public override LeftButtonPanel.State UIState { get { return LeftButtonPanel.State.ONLY_BACK; } }
        protected override IEnumerator PlayIntroPhrase() {
            yield break;
        }
        /// <summary>
        /// onReplace and Cancel go to the AR UI's Init only the first time, because the UI object
        /// is kept across calls.
        /// </summary>
        protected IEnumerator InitAR(Action onReplace = null) {
            // Two end-of-frame waits pass before any AR object is created, so setup starts two
            // frames after the coroutine begins.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            GameObject resource;

            // The UI is built only while _arUIGO is null, and DeInitAR never clears it, so a
            // second InitAR reuses the first UI and its callbacks.
            if (_arUIGO == null) {
                resource = Resources.Load<GameObject>(_AR_UI_PATH);
                _arUIGO = Instantiate(resource);
                _arUIBase = _arUIGO.GetComponent<ARUIBase>();
                _arUIBase.Init(onReplace, Cancel);
            }

            // Unlike the UI, a new AR root is instantiated on every call.
            resource = Resources.Load<GameObject>(_AR_ROOT_PATH);
            _arRoot = Instantiate(resource);

            // Sensor fusion is limited to the Vuforia provider before InitVuforia is called.
            VuforiaRuntimeUtilities.SetAllowedFusionProviders(FusionProviderType.VUFORIA_SENSOR_FUSION);
            VuforiaRuntime.Instance.InitVuforia();

            _arRoot.GetComponentInChildren<VuforiaBehaviour>().enabled = true;
            _arRoot.GetComponentInChildren<Camera>().enabled = true;
            _planeFinder = _arRoot.GetComponentInChildren<PlaneFinderBehaviour>();
            _planeAnchor = _arRoot.GetComponentInChildren<AnchorBehaviour>();

            // Register for the Vuforia started and device tracker started events
            VuforiaARController.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
            DeviceTrackerARController.Instance.RegisterTrackerStartedCallback(OnTrackerStarted);

            // Register the HandleInteractiveHit method to be called when a user interacts with a detected plane
            _planeFinder.OnInteractiveHitTest.AddListener(HandleInteractiveHit);

            // Register the HandleAutomaticHit method to be called when the runtime detects a plane
            _planeFinder.OnAutomaticHitTest.AddListener(HandleAutomaticHit);

            // In interactive mode, taps on a detected plane reach HandleInteractiveHit.
            _planeFinder.HitTestMode = HitTestMode.INTERACTIVE;

            // These are looked up after the AR UI is instantiated, so its raycasters are included
            // in the array used by IsUIElementPressed.
            _eventSystem = FindObjectOfType<EventSystem>();
            _graphicRayCasters = FindObjectsOfType<GraphicRaycaster>();
        }

        /// <summary>
        /// Removes every listener on both hit-test events, including any added outside this class.
        /// _planeFinder is null-checked because this can run before InitAR or after an earlier
        /// DeInitAR.
        /// </summary>
        protected void DeInitAR(bool isRestart = false) {
            // Unregister the Vuforia started event
            VuforiaARController.Instance.UnregisterVuforiaStartedCallback(OnVuforiaStarted);

            // Unregister the device tracker started event
            DeviceTrackerARController.Instance.UnregisterTrackerStartedCallback(OnTrackerStarted);

            // Remove the hit test listeners
            if (_planeFinder != null) {
                _planeFinder.OnInteractiveHitTest.RemoveAllListeners();
                _planeFinder.OnAutomaticHitTest.RemoveAllListeners();
            }

            _planeFinder = null;
            _planeAnchor = null;
            _contentPositioning = null;
            _positionalDeviceTracker = null;
            _smartTerrain = null;
            _isARReady = false;
            _isPlaneDetected = false;
        }

        /// <summary>
        /// Teardown runs only when the app settings report AR support.
        /// </summary>
        private void OnDestroy() {
            if (AppSettings.Instance.AR.Supported) {
                onGroundTap = null;
                DeInitAR();
            }
        }

        /// <summary>
        /// Builds a pointer event at the current mouse or touch position and raycasts it through
        /// every cached GraphicRaycaster. It returns true as soon as one result object has a
        /// CanvasRenderer, that is, a UI graphic.
        /// </summary>
        private bool IsUIElementPressed() {
            _pointerEventData = new PointerEventData(_eventSystem) {
                position = Input.mousePosition
            };

            var results = new System.Collections.Generic.List<RaycastResult>();

            bool hitted = false;

            foreach (var gr in _graphicRayCasters) {
                gr.Raycast(_pointerEventData, results);
                foreach (RaycastResult result in results) {
                    if (result.gameObject.GetComponent<CanvasRenderer>()) {
                        hitted = true;
                        break;
                    }
                }
            }

            return hitted;
        }

        /// <summary>
        /// HandleAutomaticHit removes itself after the first detection, so the listener is added
        /// again here to look for a plane once more.
        /// </summary>
        protected void StartPlaneFinder() {
            _isPlaneDetected = false;
            if (_planeFinder != null) {
                _planeFinder.OnAutomaticHitTest.AddListener(HandleAutomaticHit);
                _arUIBase.PlaneFinderHint.SetActive(true);
            }
        }

        /// <summary>
        /// Smart terrain is started only after the positional tracker reports active, and only when
        /// both trackers exist.
        /// </summary>
        private void OnVuforiaStarted() {
            // Try to get the PositionalDevicetracker and start it if we could
            _positionalDeviceTracker = TrackerManager.Instance.GetTracker<PositionalDeviceTracker>();
            _smartTerrain = TrackerManager.Instance.GetTracker<SmartTerrain>();

            if (_positionalDeviceTracker != null && _smartTerrain != null) {
                if (!_positionalDeviceTracker.IsActive) {
                    _positionalDeviceTracker.Start();
                }
                if (_positionalDeviceTracker.IsActive && !_smartTerrain.IsActive) {
                    _smartTerrain.Start();
                }
            }
        }

        /// <summary>
        /// Fills in any tracker that OnVuforiaStarted did not obtain. AR counts as ready here even
        /// when no positional tracker could be started.
        /// </summary>
        private void OnTrackerStarted() {
            // Try to get the PositionalDevicetracker and start it
            if (_positionalDeviceTracker == null) {
                _positionalDeviceTracker = TrackerManager.Instance.GetTracker<PositionalDeviceTracker>();
            }
            if (_smartTerrain == null) {
                _smartTerrain = TrackerManager.Instance.GetTracker<SmartTerrain>();
            }
            if (_positionalDeviceTracker != null && !_positionalDeviceTracker.IsActive) {
                _positionalDeviceTracker.Start();
            }
            _isARReady = true;
        }

        /// <summary>
        /// Only the first valid automatic hit is handled, because the handler then removes all
        /// automatic-hit listeners.
        /// </summary>
        private void HandleAutomaticHit(HitTestResult result) {
            if (result == null) {
                Debug.LogError("Invalid hit test result!");
                return;
            }

            _isPlaneDetected = true;

            _arUIBase.PlaneFinderHint.SetActive(false);

            _planeFinder.OnAutomaticHitTest.RemoveAllListeners();
        }

        private void HandleInteractiveHit(HitTestResult result) {
            if (result == null) {
                Debug.LogError("Invalid hit test result!");
                return;
            }

            // On the first tap the ContentPositioningBehaviour on the plane finder is fetched and
            // set to move a single stage anchored to _planeAnchor; later taps reuse it.
            if (_contentPositioning == null) {
                _contentPositioning = _planeFinder.GetComponent<ContentPositioningBehaviour>();
                _contentPositioning.DuplicateStage = false;
                _contentPositioning.AnchorStage = _planeAnchor;
            }

            onGroundTap?.Invoke(result);
        }

    }
}

/*
 * Moves the map camera between two views: a row of packages and, once a package is opened, the row
 * of its topics. Apart from Awake, only UnpackPackage and PackPackage change CurrCameraMode,
 * stepping package → package_to_topic → topic → topic_to_package → package. While they run, input
 * is blocked and timed coroutines move the camera, packages, topics, titles and buttons. After
 * Init, each frame polls the mouse unless input is locked, lets a horizontal drag outside package
 * view move the camera, springs the camera to the selected topic after release, and scrubs the
 * swipe animations by each item's distance from the camera. Indices from the map model are used
 * directly on _packagesList, so it must follow the model's package order.
 */
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Common.Localization;

namespace Dramevio.PreSchool.Map
{
    public class NewSwipeCamera : MonoBehaviour
    {
        #region public static fields
        
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one returned.
        /// </summary>
        public static NewSwipeCamera Instance
        {
            get;
            private set;
        }

        #endregion
        
        #region public enums

        public enum CameraMode
        {
            package,
            package_to_topic,
            topic,
            topic_to_package
        }

        #endregion

        #region public properties

        public CameraMode CurrCameraMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads as locked when either the local flag or the app-wide input blocker is set.
        /// Changing the local flag drops any press or drag in progress, so no snap follows it.
        /// </summary>
        public bool InputLocked
        {
            get
            {
                return _inputLocked || UnitySingleton<App>.Instance.InputBlocker.IsBlocked;
            }

            set
            {
                if (_inputLocked != value)
                {
                    _pressed = false;
                    _dragging = false;
                    _inputLocked = value;
                }
            }
        }

        #endregion
        
        #region serialized fields

        [SerializeField] Camera _camera = null;

        [Space(10f)]
        [SerializeField] protected List<NewMapPackageController> _packagesList = null;
        [SerializeField] protected NewMapTitleGroupController _packageTitlesGroupController = null;

        [Space(10f)]
        [SerializeField] protected NewTopicsGroupController _topicsGroupController = null;
        [SerializeField] protected NewMapTitleGroupController _topicTitlesGroupController = null;

        [Space(10f)]
        [SerializeField] protected MapFunloopButtonController _funLoopButton = null;
        [SerializeField] protected Animator _backButton = null;

        [Space(10f)]
        [SerializeField] protected AnimationClip _packageSwipeAnimClip = null;
        [SerializeField] protected AnimationClip _topicSwipeAnimClip = null;
        [Space(10f)]
        [SerializeField] protected float _topicsAnimationStartDistance = 5f;
        [SerializeField] protected float _packagesAnimationStartDistance = 5f;

        [Space(10f)]
        [SerializeField] AnimationCurve _cameraMoveDownX = null;
        [SerializeField] AnimationCurve _cameraMoveDownY = null;
        [SerializeField] AnimationCurve _cameraMoveDownZ = null;

        [Space(10f)]
        [SerializeField] AnimationCurve _cameraMoveUpX = null;
		[SerializeField] AnimationCurve _cameraMoveUpY = null;
        [SerializeField] AnimationCurve _cameraMoveUpZ = null;

        #endregion

        #region private fields

        /// <summary>
        /// MOMENTUM_AMOUNT sets the damping strength in UpdateDrag. SWIPE_TRESHOLD is both the
        /// world-unit distance a press must travel before it counts as a drag and an extra spacing
        /// term in UnpackPackage's camera target.
        /// </summary>
        private const float MOMENTUM_AMOUNT = 100f;
        private const float SPRING_STRENGTH = 8f;
        private const float SWIPE_TRESHOLD = 0.2f;

        private int _currentSelectedPackageIndex;
        private Plane _dragPlane;
        private float _prevPlanePos;
        private float _momentum;
        private bool _pressed;
        private bool _dragging;
        /// <summary>
        /// Transform the camera springs toward on x after release. It is cleared when the camera
        /// gets within 0.01 of it or when a new press begins.
        /// </summary>
        private Transform _springTrans;
        /// <summary>
        /// Signed x distance the cursor has moved on the drag plane since the press. Dragging
        /// starts once its magnitude reaches SWIPE_TRESHOLD.
        /// </summary>
        private float _swipePath;
        private bool _inputLocked;

        /// <summary>
        /// Update does nothing until Init has finished.
        /// </summary>
        private bool _initialized;

        #endregion
        
        #region unity events

        public void Awake()
        {
            Instance = this;
            CurrCameraMode = CameraMode.package;
        }

        public void Init(bool returnFromTopic, bool topicWasFirstCompleted)
        {
            Debug.Log("SwipeCamera Init");
			
            Debug.Log("LastOpenedPackage " + AppSettings.Instance.UserSettings.LastOpenedPackage);
            Debug.Log("LastOpenedTopic " + AppSettings.Instance.UserSettings.LastOpenedTopic);

            // Selects the package with the saved id, or index 0 when no id is saved or it is not
            // found.
            _currentSelectedPackageIndex = GetCurrentPackageIndex();

            _funLoopButton.SetupAttentionSeeker();

            InitPackages(_currentSelectedPackageIndex);


            // Pairs each package title with its package's world x so the title group can place it.
            var titles = _packagesList.Select(package =>
                    new KeyValuePair<string, float>(
                        LocalizationManager.GetString("navigation", "packageName" + package.PackageID),
                        package.transform.position.x)).ToList();
            _packageTitlesGroupController.Init(titles);

            var controllerZ = _packagesList[0].transform.position.z;
            var range = _camera.transform.position.z - controllerZ;

            // Plane facing +z, with the camera-to-package z gap as its distance. CalcPosOnPlane
            // casts the cursor ray onto it to turn screen movement into world x.
            _dragPlane = new Plane(Vector3.forward, range);

            _camera.transform.localPosition = new Vector3(0.0f, _camera.transform.position.y, _camera.transform.position.z);

            UpdateSwipeAnimations();

            UpdateSwipeAnimations();

            int tid = GetTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic, _currentSelectedPackageIndex);

            // If the last opened topic belongs to the selected package, the map reopens that
            // package at once with forced, instant moves. Otherwise it stays in package view with
            // the home button set instantly.
            if (tid > -1)
            {
                if (UnlockableRewards.Instance.HasUnlockedRewards)
                {
                    _funLoopButton.Show(true);
                }

                StartCoroutine(UnpackPackage(_packagesList[_currentSelectedPackageIndex].PackageID, true, returnFromTopic, topicWasFirstCompleted));
            }
            else
            {
                _backButton.SetTrigger("inst_home");
            }

            _initialized = true;
        }

        #endregion

        #region public methods

        public void FocusOnPackageByClick(string packageID)
        {
            // Only stores the new package index; clicking the package already selected does
            // nothing.
            if (_packagesList[_currentSelectedPackageIndex].PackageID != packageID)
            {
                int packageIndex = _packagesList.FindIndex(p => p.PackageID == packageID);
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
                ApplyNextActivePackage(packageIndex);
            }
        }

        public void FocusOnTopicByClick(string topicID)
        {
            int topicIndex = _topicsGroupController.TopicsList.FindIndex(t => t.TopicID == topicID);
            // Clicking the already selected topic does nothing; otherwise the camera springs to
            // the clicked topic.
            if (!_topicsGroupController.TopicsList[topicIndex].IsSelected)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
                ApplyNextActiveTopic(topicIndex);
            }
        }

        public IEnumerator FocusOnTopic()
        {
            int topicIndex = UnitySingleton<App>.Instance.MapModel.FirstUncompletedTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedPackage);
            // Targets the first uncompleted topic of the last opened package. Nothing happens when
            // there is none or it is already selected; otherwise input is blocked for 0.3 s on
            // each side of the selection.
            if (topicIndex > -1 && !_topicsGroupController.TopicsList[topicIndex].IsSelected)
            {
                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = true;

                yield return new WaitForSeconds(0.3f);

                ApplyNextActiveTopic(topicIndex);

                yield return new WaitForSeconds(0.3f);

                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = false;
            }
        }

        public IEnumerator UnpackPackage(string packageID, bool force, bool returnFromTopic, bool firstComplete)
        {
            // Runs only from package view; a call in any other mode ends without effect.
            if (CurrCameraMode == CameraMode.package)
            {
                // A forced open snaps the back button straight to its arrow state. A normal open
                // hides the home button now and shows the arrow later.
                if (force)
                {
                    _backButton.SetTrigger("inst_arrow");
                }
                else
                {
                    _backButton.SetTrigger("hide_home");
                }

                CurrCameraMode = CameraMode.package_to_topic;

                AppSettings.Instance.UserSettings.LastOpenedPackage = packageID;

                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = true;

                // Packages left of the selected one shift left and those right of it shift right,
                // leaving room for the topic row.
                for (int i = 0; i < _packagesList.Count; i++)
                {
                    if (i < _currentSelectedPackageIndex)
                        _packagesList[i].DoOffsetLeft(force);
                    else if (i > _currentSelectedPackageIndex)
                        _packagesList[i].DoOffsetRight(force);
                }

                _packagesList[_currentSelectedPackageIndex].OpenPackage(force);

                _topicsGroupController.gameObject.SetActive(true);

                int packageIndex = _packagesList.FindIndex(p => p.PackageID == packageID);

                int selectedTopicIndex = -1;

                // Chooses the topic to select: the last opened topic if it is in this package,
                // else the first uncompleted one, else the package's last topic.
                selectedTopicIndex = GetTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic, packageIndex);

                if (selectedTopicIndex < 0)
                {
                    selectedTopicIndex = UnitySingleton<App>.Instance.MapModel.FirstUncompletedTopicIndexInPackage(packageID);
                }

                if (selectedTopicIndex < 0)
                {
                    selectedTopicIndex = UnitySingleton<App>.Instance.MapModel.GetPackage(packageID).TopicsList.Count - 1;
                }

                // Rebuilds the pool for this package and reparents the group under it before the
                // camera starts moving.
                SetupTopicsInPackage(packageIndex, selectedTopicIndex, firstComplete);

                yield return new WaitForSeconds(0.25f);

                // The camera's x target is offset from the package by 2.8 (row spacing plus
                // SWIPE_TRESHOLD) per step between the selected topic and index Count/2. With 5
                // topics and topic 4 selected, 2 - 4 = -2, so the target is package x + 5.6. Y
                // goes to -1.4, and z follows the curve's own values.
                StartCoroutine(MoveUpDown(_cameraMoveDownX, 
                                        _cameraMoveDownY,
                                        _cameraMoveDownZ, 
                                        _packagesList[_currentSelectedPackageIndex].transform.position.x - (_topicsGroupController.UNPACK_OFFSET_X + SWIPE_TRESHOLD) * ((_topicsGroupController.TopicsList.Count / 2) - selectedTopicIndex), 
                                        -1.4f, 
                                        0,
                                        force));

                _topicsGroupController.UnpackTopics(force);

                // These waits also run on a forced open, so input stays blocked for about 1.75 s
                // after the first pause.
                yield return new WaitForSeconds(1.05f);

                if (!force)
                {
                    if (UnlockableRewards.Instance.HasUnlockedRewards)
                    {
                        _funLoopButton.Show(false);
                    }

                    _backButton.SetTrigger("show_arrow");
                }

                yield return new WaitForSeconds(0.45f);

                // Topic view begins only after the waits. Titles are built from each topic's world
                // x at this point and numbered from 1.
                CurrCameraMode = CameraMode.topic;

                List<KeyValuePair<string, float>> topicTitles = new List<KeyValuePair<string, float>>();

                int topicIndex = 0;
                
                foreach (var topic in _topicsGroupController.TopicsList)
                {
                    topicIndex++;
                    string topicText = topicIndex + ". " + LocalizationManager.GetString("packages", "topicName" + topic.TopicID);
                    var title = new KeyValuePair<string, float>(topicText, topic.transform.position.x);
                    topicTitles.Add(title);
                }

                _topicTitlesGroupController.Init(topicTitles);

                _topicTitlesGroupController.AnimateShow();

                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = false;
            }
        }

        public IEnumerator PackPackage()
        {
            // Runs only from topic view.
            if (CurrCameraMode == CameraMode.topic)
            {
                CurrCameraMode = CameraMode.topic_to_package;

                _backButton.SetTrigger("hide_arrow");

                _topicTitlesGroupController.AnimateHide();

                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = true;

                _funLoopButton.Hide();

                // The camera returns to x 0 and the selected package's world y while the topics
                // fold back into their stack.
                StartCoroutine(MoveUpDown(_cameraMoveUpX,
                                        _cameraMoveUpY,
                                        _cameraMoveUpZ, 
                                        0, 
                                        _packagesList[_currentSelectedPackageIndex].transform.position.y,
                                        0,
                                        false));

                _topicsGroupController.PackTopics();

                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_close_package");

                // After 1 s the package closes and the other packages move back. 0.2 s later the
                // topic group is hidden and package view resumes.
                yield return new WaitForSeconds(1f);

                _packagesList[_currentSelectedPackageIndex].ClosePackage();

                for (int i = 0; i < _packagesList.Count; i++)
                    if (i != _currentSelectedPackageIndex)
                        _packagesList[i].MoveBackFromOffset();

                yield return new WaitForSeconds(0.2f);

                _topicsGroupController.gameObject.SetActive(false);

                CurrCameraMode = CameraMode.package;

                _backButton.SetTrigger("show_home");

                UnitySingleton<App>.Instance.InputBlocker.IsBlocked = false;
            }
        }

        /// <summary>
        /// The x and y curves act as blend factors from the start position (0) to the destination
        /// (1), while the z curve's value becomes the local z directly. Each axis reads its curve
        /// only up to that curve's last key time and then holds. The loop runs until the longest
        /// curve ends, so if X ends at 1 s and Y at 0.5 s, y stays at its end value for the last
        /// half second. A forced move jumps to the end values without yielding.
        /// </summary>
        public IEnumerator MoveUpDown(AnimationCurve _curveX, AnimationCurve _curveY, AnimationCurve _curveZ, float destPosX, float destPosY, float destPosZ, bool force)
        {
            Vector3 start = _camera.transform.localPosition;

            float moveTimeX = _curveX[_curveX.length - 1].time;
            float moveTimeY = _curveY[_curveY.length - 1].time;
            float moveTimeZ = _curveZ[_curveZ.length - 1].time;

            if (force)
            {
                float curveValueX = _curveX.Evaluate(moveTimeX);
                float curveValueY = _curveY.Evaluate(moveTimeY);
                float curveValueZ = _curveZ.Evaluate(moveTimeZ);

                float posX = start.x + (destPosX - start.x) * curveValueX;
                float posY = start.y + (destPosY - start.y) * curveValueY;
                float posZ = curveValueZ;

                _camera.transform.localPosition = new Vector3(posX, posY, posZ);
            }
            else
            {
                float maxTime = Mathf.Max(moveTimeX, moveTimeY, moveTimeZ);
                float dt = 0f;

                while (dt < maxTime)
                {
                    dt += Time.deltaTime;

                    float curveValueX = _curveX.Evaluate(Mathf.Min(dt, moveTimeX));
                    float curveValueY = _curveY.Evaluate(Mathf.Min(dt, moveTimeY));
                    float curveValueZ = _curveZ.Evaluate(Mathf.Min(dt, moveTimeZ));

                    float posX = start.x + (destPosX - start.x) * curveValueX;
                    float posY = start.y + (destPosY - start.y) * curveValueY;
                    float posZ = curveValueZ;

                    _camera.transform.localPosition = new Vector3(posX, posY, posZ);

                    yield return null;
                }
            }
        }

        public IEnumerator ShowTopicStateChanging()
        {
            // Setting InputLocked also drops any press in progress.
            InputLocked = true;
            
            yield return new WaitForSeconds(1.0f);

            int lastTopicIndex = _topicsGroupController.TopicsList.FindIndex(
                t => t.TopicID == AppSettings.Instance.UserSettings.LastOpenedTopic);

            // True for every topic but the last one, and also when the last opened topic is not in
            // the group (index -1).
            if (lastTopicIndex < _topicsGroupController.TopicsList.Count - 1)
            {
                int nextTopicIndex = UnitySingleton<App>.Instance.MapModel.FirstUncompletedTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedPackage);

                if (nextTopicIndex < 0)
                {
                    // When every topic is completed, the last one is selected.
                    nextTopicIndex = _topicsGroupController.TopicsList.Count - 1;
                }

                ApplyNextActiveTopic(nextTopicIndex);

                var nextTopicController = _topicsGroupController.TopicsList[nextTopicIndex];
                var nextTopic = UnitySingleton<App>.Instance.MapModel.GetTopic(nextTopicController.TopicID);

                // An owned, ordered, non-free topic shows a state change half a second later: a
                // clock while a progress blocker is active for it, otherwise an unlock.
                if (nextTopic.IsOwned && nextTopic.IsOrderByTopic && !nextTopic.IsFree)
                {
                    yield return new WaitForSeconds(0.5f);

                    if (ProgressBlocker.Instance.TopicHasActiveBlocker(nextTopicController.TopicID))
                    {
                        nextTopicController.ShowClock();
                    }
                    else
                    {
                        nextTopicController.Unlock();
                    }
                }
            }
            
            InputLocked = false;
        }

        #endregion

        #region private methods

        private void InitPackages(int selectedPackage)
        {
            foreach (var package in _packagesList)
                package.Init();

            // Topics start packed inside the selected package with topic 0 selected. The group
            // stays hidden until a package is opened.
            SetupTopicsInPackage(selectedPackage, 0, false);

            _topicsGroupController.gameObject.SetActive(false);
        }

        private void SetupTopicsInPackage(int selectedPackage, int selectedTopic, bool topicWasFirstCompleted)
        {
            // Reparenting with a zero local position puts the topic stack inside the package
            // object.
            _topicsGroupController.transform.SetParent(_packagesList[selectedPackage].transform);
            _topicsGroupController.transform.localPosition = Vector3.zero; // packaging topics in selected package

            var packageModel = UnitySingleton<App>.Instance.MapModel.GetPackage(_packagesList[selectedPackage].PackageID);
            _topicsGroupController.SetupTopicsForPackage(packageModel, selectedTopic, topicWasFirstCompleted);
        }

        /// <summary>
        /// Returns the topic's position in the model package at that index. Returns -1 for a null
        /// or empty id, a missing package, or an id not in the package.
        /// </summary>
        private int GetTopicIndexInPackage(string topicID, int packageIndex)
        {
            if (!string.IsNullOrEmpty(topicID))
            {
                var package = UnitySingleton<App>.Instance.MapModel.GetPackage(packageIndex);
                if (package != null)
                {
                    int topicIndex = 0;
                    foreach (var topic in package.TopicsList)
                    {
                        if (topic.Id == topicID) {
                            return topicIndex;
                        }
                        topicIndex++;
                    }
                }
            }
            return -1;
        }

        private int GetCurrentPackageIndex()
        {
            if (!string.IsNullOrEmpty(AppSettings.Instance.UserSettings.LastOpenedPackage))
            {
                for (int i = 0; i < UnitySingleton<App>.Instance.MapModel.GetPackagesCount; i++)
                {
                    if (UnitySingleton<App>.Instance.MapModel.GetPackage(i).Id == AppSettings.Instance.UserSettings.LastOpenedPackage)
                    {
                        return i;
                    }
                }
            }
            
            return 0;
        }

        private void OnMouseDown()
        {
            // A new press zeroes momentum and the swipe path and cancels any spring target, so the
            // camera stops following the previous selection while held.
            _pressed = true;
            _momentum = 0f;
            _swipePath = 0f;
            _prevPlanePos = CalcPosOnPlane();
            _springTrans = null;
        }

        private void OnMouse()
        {
            float planePos = CalcPosOnPlane();
            // Previous minus current: moving the cursor right gives a negative delta, which moves
            // the camera left so the content follows the cursor.
            float delta = this._prevPlanePos - planePos;
            this._swipePath += delta;

            if (this._dragging)
            {
                this.OnDrag(delta);
            }
            else if (Mathf.Abs(this._swipePath) >= SWIPE_TRESHOLD && CurrCameraMode != CameraMode.package)
            {
                this._dragging = true;
            }

            this._prevPlanePos = this.CalcPosOnPlane();
        }

        private void OnMouseUp()
        {
            _pressed = false;

            // Only a release that ends a drag snaps to a new target; a plain tap just clears the
            // press.
            if (_dragging)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
                _dragging = false;
                CalcNextActivePoint();
            }
        }

        private void OnDrag(float delta)
        {
            // Lerp at 0.67 adds about two thirds of the frame's delta: momentum 0 with delta 0.3
            // becomes 0.201.
            this._momentum = Mathf.Lerp(this._momentum, this._momentum + delta, 0.67f);
            this._camera.transform.localPosition = this._camera.transform.localPosition + new Vector3(delta, 0f, 0f);
        }

        private void CalcNextActivePoint()
        {
            // Squares the momentum but keeps its sign, so a faster flick reaches further. Momentum
            // 0.5 adds 0.25 to the camera x and -0.5 subtracts 0.25 before snapping to the nearest
            // item.
            float momantumSquared = this._momentum * this._momentum * (_momentum > 0 ? 1 : -1);
            
            if (CurrCameraMode == CameraMode.package)
            {
                int packageIndex = this.FindNearestPackageIndex(this._camera.transform.position.x + momantumSquared);
                ApplyNextActivePackage(packageIndex);
            }
            else
            {
                int topicIndex = this.FindNearestTopicIndex(this._camera.transform.position.x + momantumSquared);
                ApplyNextActiveTopic(topicIndex);
            }
        }

        private int FindNearestPackageIndex(float posX)
        {
            // Linear scan by absolute x distance. The strict comparison keeps the lower index on
            // ties, and the list must not be empty.
            GameObject nearest = _packagesList[0].gameObject;
            int nearestIndex = 0;

            for (int index = 1; index < _packagesList.Count; ++index)
            {
                GameObject go = _packagesList[index].gameObject;
                if (Mathf.Abs(go.transform.position.x - posX) < Mathf.Abs(nearest.transform.position.x - posX))
                {
                    nearest = go;
                    nearestIndex = index;
                }
            }

            return nearestIndex;
        }

        private int FindNearestTopicIndex(float posX)
        {
            GameObject nearest = _topicsGroupController.TopicsList[0].gameObject;
            int nearestIndex = 0;

            for (int index = 1; index < _topicsGroupController.TopicsList.Count; ++index)
            {
                GameObject go = _topicsGroupController.TopicsList[index].gameObject;
                if (Mathf.Abs(go.transform.position.x - posX) <
                    Mathf.Abs(nearest.transform.position.x - posX))
                {
                    nearest = go;
                    nearestIndex = index;
                }
            }

            return nearestIndex;
        }

        public void ApplyNextActivePackage(int packageIndex)
        {
            this._currentSelectedPackageIndex = packageIndex;
        }

        public void ApplyNextActiveTopic(int topicIndex)
        {
            // Clears every other selection so only one topic stays selected, and sets the spring
            // target that UpdateDrag follows once the press ends.
            _springTrans = _topicsGroupController.TopicsList[topicIndex].transform;

            foreach (NewMapTopicController topic in _topicsGroupController.TopicsList)
                topic.IsSelected = false;
            _topicsGroupController.TopicsList[topicIndex].IsSelected = true;
        }

        private float CalcPosOnPlane()
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);
            float enter = 0f;
            
            // A ray that misses the plane yields 0.
            if (_dragPlane.Raycast(ray, out enter))
            {
                return ray.GetPoint(enter).x;
            }
            return 0f;
        }

        void UpdateInput()
        {
            // Checked in this order, so the frame a button goes down runs only OnMouseDown, not
            // OnMouse as well.
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown();
            }
            else if (Input.GetMouseButton(0))
            {
                OnMouse();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp();
            }
        }

        public void Update()
        {
            if (_initialized)
            {
                if (!InputLocked)
                {
                    UpdateInput();
                }

                // The spring, damping and swipe animations keep running while input is locked.
                UpdateDrag();
                UpdateSwipeAnimations();
            }
        }

        private void UpdateDrag()
        {
            // The spring runs only in topic view, after release and while a target is set. It
            // pulls the camera's x toward the target with strength 8 and stops once within 0.01.
            if (!this._pressed && CurrCameraMode == CameraMode.topic && this._springTrans != null)
            {
                float posX = SpringMath.SpringLerp(this._camera.transform.position.x, this._springTrans.position.x, 8f, Time.deltaTime);
                this._camera.transform.position = new Vector3(posX, this._camera.transform.position.y, this._camera.transform.position.z);
                if (Mathf.Abs(this._camera.transform.position.x - this._springTrans.position.x) < 0.01f)
                    this._springTrans = null;
            }
            // Momentum decays every frame with strength 9 (MOMENTUM_AMOUNT × 0.09), pressed or
            // not.
            SpringMath.SpringDampen(ref _momentum, MOMENTUM_AMOUNT * 0.09f, Time.deltaTime);
        }

        private void UpdateSwipeAnimations()
        {
            if (CurrCameraMode == CameraMode.package)
            {
                for (int i = 0; i < _packagesList.Count; i++)
                {
                    var package = _packagesList[i];
                    float distance = package.transform.position.x - _camera.transform.position.x;
                    // Reduces to distance divided by the start distance. With a start distance of
                    // 5, an item 2.5 right of the camera gets 0.5, and one 10 to the left gets -2,
                    // clamped to -1.
                    float coef = 1f - (_packagesAnimationStartDistance - distance) / _packagesAnimationStartDistance;
                    coef = Mathf.Clamp(coef, -1f, 1f);
                    package.UpdateAnimationPosition(coef, _packageSwipeAnimClip);

                    _packageTitlesGroupController.UpdateAnimationPosition(coef, i);
                }
            }
            else
            {
                // Every mode except package view, including both transitions, drives the topic
                // animations. Title i is scrubbed with the same value as item i.
                for (int i = 0; i < _topicsGroupController.TopicsList.Count; i++)
                {
                    var topic = _topicsGroupController.TopicsList[i];
                    float distance = topic.transform.position.x - _camera.transform.position.x;
                    float coef = 1f - (_topicsAnimationStartDistance - distance) / _topicsAnimationStartDistance;
                    coef = Mathf.Clamp(coef, -1f, 1f);
                    topic.UpdateAnimationPosition(coef, _topicSwipeAnimClip);

                    _topicTitlesGroupController.UpdateAnimationPosition(coef, i);
                }
            }
        }

        #endregion
    }
}

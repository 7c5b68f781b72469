/*
 * Runs the map's horizontal camera for two views: a row of packages, and the topics of one opened
 * package. Init lays out the visible package controllers, restores the last opened package, and
 * may reopen its topics at once. Update reads mouse input into a drag that moves the camera. On
 * release, a spring snaps the camera to the nearest package or topic. The UnpackPackage and
 * PackPackage coroutines move between the two views. CurrCameraMode is shared state: the
 * coroutines use it as a guard, and input, snapping and swipe animations use it to choose between
 * packages and topics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Model;
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
	public class SwipeCamera : MonoBehaviour
	{
		[SerializeField] private Camera _camera;
		/// <summary>
		/// Order matters: after InitPackages removes hidden packages, list index equals
		/// left-to-right layout position, and _currentSelectedPackageIndex indexes into this list.
		/// </summary>
		[Space(10)] [SerializeField] private List<MapPackageController> _packagesList;
		[SerializeField] private MapTitleGroupController _packageTitlesGroupController;
		[Space(10)] [SerializeField] private TopicsGroupController _topicsGroupController;
		[SerializeField] private MapTitleGroupController _topicTitlesGroupController;
		[Space(10)] [SerializeField] private MapFunloopButtonController _funLoopButton;
		[SerializeField] private Animator _backButton;
		[Space(10)] [SerializeField] private AnimationClip _packageSwipeAnimClip;
		[SerializeField] private AnimationClip _topicSwipeAnimClip;
		[Space(10)] [SerializeField] private AnimationCurve _cameraMoveDownX;
		[SerializeField] private AnimationCurve _cameraMoveDownY;
		[SerializeField] private AnimationCurve _cameraMoveDownZ;
		[Space(10)] [SerializeField] private AnimationCurve _cameraMoveUpX;
		[SerializeField] private AnimationCurve _cameraMoveUpY;
		[SerializeField] private AnimationCurve _cameraMoveUpZ;

		[Space(10)]
		[SerializeField] private float _topicsAnimationStartDistance = 5f;
		[SerializeField] private float _packagesAnimationStartDistance = 5f;

		private const float MOMENTUM_AMOUNT = 100.0f;
		private const float SPRING_STRENGTH = 8.0f;
		/// <summary>
		/// Used in three ways: as the world-unit drag distance that turns a press into a swipe, as
		/// extra spacing in the unpack camera target, and as a delay in seconds in PackPackage.
		/// </summary>
		private const float SWIPE_TRESHOLD = .2f;
		private const float PACKAGE_INTERVAL_NON_WIDE = 3.73f;
		private const float PACKAGE_INTERVAL_WIDE = 4.2f;
		private const float PACKAGE_INTERVAL_EXTRA_WIDE = 5f;

		private int _currentSelectedPackageIndex = 0;
		private Plane _dragPlane;
		private float _prevPlanePos;
		private float _momentum = 0.0f;
		private bool _pressed = false;
		private bool _dragging = false;
		/// <summary>
		/// Snap target for UpdateDrag. It is null while the finger is down or once the camera has
		/// arrived.
		/// </summary>
		private Transform _springTrans;
		/// <summary>
		/// Signed x distance the pointer has moved since the press; compared against
		/// SWIPE_TRESHOLD.
		/// </summary>
		private float _swipePath = 0.0f;
		private bool _inputLocked;
		private bool _initialized = false;


		public static SwipeCamera Instance { get; private set; }
		public CameraMode CurrCameraMode { get; private set; }

		/// <summary>
		/// Reads as locked if either the local flag or the app-wide InputBlocker is set. The setter
		/// clears press and drag state only on an actual change, so a drag that was in progress
		/// does not resume after unlocking.
		/// </summary>
		public bool InputLocked
		{
			get { return _inputLocked || App.Instance.InputBlocker.IsBlocked; }
			set
			{
				if (_inputLocked == value)
				{
					return;
				}

				_pressed = false;
				_dragging = false;
				_inputLocked = value;
			}
		}


		public void Awake()
		{
			Instance = this;

			CurrCameraMode = CameraMode.package;
		}


		/// <summary>
		/// Order: packages are laid out first, because the title group and the drag plane read
		/// package positions. If the last opened topic belongs to the last opened package, the
		/// topic view is restored with force=true so it appears without animation. Otherwise the
		/// package view is shown with its flag and the home button. Update does nothing until
		/// _initialized is set at the end.
		/// </summary>
		public void Init(bool returnFromTopic, bool topicWasFirstCompleted)
		{
			Debug.Log("SwipeCamera Init");
			Debug.Log("LastOpenedPackage " + AppSettings.Instance.UserSettings.LastOpenedPackage);
			Debug.Log("LastOpenedTopic " + AppSettings.Instance.UserSettings.LastOpenedTopic);

			_funLoopButton.SetupAttentionSeeker();

			InitPackages();

			var namesWithPositions = _packagesList.Select(package => new KeyValuePair<string, float>(LocalizationManager.GetString("navigation", "packageName" + package.PackageID), package.transform.position.x)).ToList();
			_packageTitlesGroupController.Init(namesWithPositions);

			// Plane facing along z, built from the camera-to-package depth difference;
			// CalcPosOnPlane raycasts the pointer onto it.
			_dragPlane = new Plane(Vector3.forward, _camera.transform.position.z - _packagesList[0].transform.position.z);

			_camera.transform.localPosition = new Vector3(_packagesList[_currentSelectedPackageIndex].transform.position.x, _camera.transform.position.y, _camera.transform.position.z);

			UpdateSwipeAnimations();

			UpdateSwipeAnimations();

			int viewedTopicIndex = GetTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic, AppSettings.Instance.UserSettings.LastOpenedPackage);
			if (viewedTopicIndex > -1)
			{
				if (UnlockableRewards.Instance.HasUnlockedRewards)
				{
					ProcessFunLoopButton(true, true);
				}

				StartCoroutine(UnpackPackage(_packagesList[_currentSelectedPackageIndex].PackageID, true, returnFromTopic, topicWasFirstCompleted));
			}
			else
			{
				_packagesList[_currentSelectedPackageIndex].IsFlagShown = true;
				_packagesList[_currentSelectedPackageIndex].IsPurchaseHighlightShown = App.Instance.MapModel.GetPackage(_packagesList[_currentSelectedPackageIndex].PackageID).Owned;
				_backButton.SetTrigger("inst_home");
			}

			_initialized = true;
		}

		/// <summary>
		/// Clicking the package that is already selected does nothing, not even the sound.
		/// </summary>
		public void FocusOnPackageByClick(string packageID)
		{
			if (_packagesList[_currentSelectedPackageIndex].PackageID != packageID)
			{
				int nextPackageIndex = _packagesList.FindIndex(p => p.PackageID == packageID);
				App.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
				ApplyNextActivePackage(nextPackageIndex);
			}
		}

		/// <summary>
		/// topicID must be present in TopicsList; FindIndex returns -1 otherwise, which is not a
		/// valid index.
		/// </summary>
		public void FocusOnTopicByClick(string topicID)
		{
			int nextTopicIndex = _topicsGroupController.TopicsList.FindIndex(t => t.TopicID == topicID);

			if (!_topicsGroupController.TopicsList[nextTopicIndex].IsSelected)
			{
				App.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
				ApplyNextActiveTopic(nextTopicIndex);
			}
		}

		/// <summary>
		/// Blocks global input, waits 0.3 s, selects the first uncompleted topic, waits 0.3 s, then
		/// unblocks. It does nothing when every topic is completed (-1) or that topic is already
		/// selected.
		/// </summary>
		public IEnumerator FocusOnTopic()
		{
			int topicIndex = App.Instance.MapModel.FirstUncompletedTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedPackage);

			if (topicIndex > -1 && !_topicsGroupController.TopicsList[topicIndex].IsSelected)
			{
				App.Instance.InputBlocker.IsBlocked = true;

				yield return new WaitForSeconds(.3f);

				ApplyNextActiveTopic(topicIndex);

				yield return new WaitForSeconds(.3f);

				App.Instance.InputBlocker.IsBlocked = false;
			}
		}

		/// <summary>
		/// Acts only in package mode, so a second call during a transition is ignored. Input stays
		/// blocked from start to end. The timeline is: offset the neighbours and open the package,
		/// wait 0.25 s, start the camera move and unpack the topics, wait 1.05 s, show the fun loop
		/// and arrow (unless forced), wait 0.45 s, then enter topic mode and show the titles.
		/// </summary>
		public IEnumerator UnpackPackage(string packageID, bool force, bool returnFromTopic, bool firstComplete)
		{
			if (CurrCameraMode == CameraMode.package)
			{
				_backButton.SetTrigger(force ? "inst_arrow" : "hide_home");

				CurrCameraMode = CameraMode.package_to_topic;
				AppSettings.Instance.UserSettings.LastOpenedPackage = packageID;

				App.Instance.InputBlocker.IsBlocked = true;

				for (int i = 0; i < _packagesList.Count; i++)
				{
					if (i < _currentSelectedPackageIndex)
					{
						_packagesList[i].DoOffsetLeft(force);
					}
					else if (i > _currentSelectedPackageIndex)
					{
						_packagesList[i].DoOffsetRight(force);
					}
				}

				_packagesList[_currentSelectedPackageIndex].OpenPackage(force);

				_topicsGroupController.gameObject.SetActive(true);

				int selectedTopicIndex = -1;
				// Topic choice falls back in this order: last opened topic if it is in this
				// package, then the first uncompleted topic, then the package's last topic.
				selectedTopicIndex = GetTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedTopic, packageID);
				if (selectedTopicIndex < 0)
				{
					selectedTopicIndex = App.Instance.MapModel.FirstUncompletedTopicIndexInPackage(packageID);
				}

				if (selectedTopicIndex < 0)
				{
					selectedTopicIndex = App.Instance.MapModel.GetPackage(packageID).TopicsList.Count - 1;
				}

				SetupTopicsInPackage(_currentSelectedPackageIndex, selectedTopicIndex, firstComplete);

				yield return new WaitForSeconds(.25f);

				// The x target centres the chosen topic using integer Count/2. Example: 5 topics,
				// selected index 4 gives 5/2 - 4 = -2, so x = packageX + 2 * (UNPACK_OFFSET_X +
				// 0.2).
				StartCoroutine(MoveUpDown(
					_cameraMoveDownX,
					_cameraMoveDownY,
					_cameraMoveDownZ,
					_packagesList[_currentSelectedPackageIndex].transform.position.x - (_topicsGroupController.UNPACK_OFFSET_X + SWIPE_TRESHOLD) * (_topicsGroupController.TopicsList.Count / 2 - selectedTopicIndex),
					-1.4f,
					0f,
					force));

				_topicsGroupController.UnpackTopics(force);

				yield return new WaitForSeconds(1.05f);

				if (!force)
				{
					if (UnlockableRewards.Instance.HasUnlockedRewards)
					{
						ProcessFunLoopButton(true);
					}

					_backButton.SetTrigger("show_arrow");
				}

				yield return new WaitForSeconds(.45f);

				CurrCameraMode = CameraMode.topic;

				#region Show and init title group

				var topicTitles = new List<KeyValuePair<string, float>>();
				int topicIndex = 0;
				foreach (var topic in _topicsGroupController.TopicsList)
				{
					topicIndex++;
					// Titles are numbered from 1, e.g. "1. <localized name>". Positions are
					// sampled after the waits, not at the start.
					string topicName = topicIndex + ". " + LocalizationManager.GetString("packages", "topicName" + topic.TopicID);

					var pair = new KeyValuePair<string, float>(topicName, topic.transform.position.x);
					topicTitles.Add(pair);
				}

				_topicTitlesGroupController.Init(topicTitles);
				_topicTitlesGroupController.AnimateShow();

				#endregion

				App.Instance.InputBlocker.IsBlocked = false;
			}
		}

		/// <summary>
		/// Reverse of UnpackPackage, and acts only in topic mode. The camera returns to the
		/// package's x and y. After 1 s the package closes and its neighbours move back. After
		/// another 0.2 s the topics object is disabled and package mode returns.
		/// </summary>
		public IEnumerator PackPackage()
		{
			if (CurrCameraMode == CameraMode.topic)
			{
				CurrCameraMode = CameraMode.topic_to_package;

				_backButton.SetTrigger("hide_arrow");

				_topicTitlesGroupController.AnimateHide();

				App.Instance.InputBlocker.IsBlocked = true;

				ProcessFunLoopButton(false);

				StartCoroutine(MoveUpDown(
					_cameraMoveUpX,
					_cameraMoveUpY,
					_cameraMoveUpZ,
					_packagesList[_currentSelectedPackageIndex].transform.position.x,
					_packagesList[_currentSelectedPackageIndex].transform.position.y,
					0f,
					false));

				_topicsGroupController.PackTopics();

				App.Instance.SoundPlayer.PlaySound("sfx/map_close_package");

				yield return new WaitForSeconds(1.0f);

				_packagesList[_currentSelectedPackageIndex].ClosePackage();

				for (int i = 0; i < _packagesList.Count; i++)
				{
					if (i != _currentSelectedPackageIndex)
					{
						_packagesList[i].MoveBackFromOffset();
					}
				}

				yield return new WaitForSeconds(SWIPE_TRESHOLD);

				_topicsGroupController.gameObject.SetActive(false);

				CurrCameraMode = CameraMode.package;

				_backButton.SetTrigger("show_home");

				App.Instance.InputBlocker.IsBlocked = false;
			}
		}

		/// <summary>
		/// Each axis lasts as long as its curve's last key time. X and Y blend from the start to
		/// the destination by the curve value; for example, start 0, destination 4 and curve value
		/// 0.5 give 2. Z is set directly to the curve value. With force set, it jumps straight to
		/// the final keys. Otherwise it runs for the longest curve, and shorter axes hold their end
		/// value through Mathf.Min.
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

		/// <summary>
		/// Locks input for 1 s, then moves the selection on when the last opened topic is not the
		/// final one. A missing topic (-1) also passes this check. If the selected topic is owned,
		/// ordered by topic and not free, after 0.5 s it shows a clock or unlocks.
		/// </summary>
		public IEnumerator ShowTopicStateChanging()
		{
			InputLocked = true;

			yield return new WaitForSeconds(1.0f);

			int lastTopicIndex = _topicsGroupController.TopicsList.FindIndex(t => t.TopicID == AppSettings.Instance.UserSettings.LastOpenedTopic);

			//Míg a aktuális topic nem az utolsó
			if (lastTopicIndex < _topicsGroupController.TopicsList.Count - 1)
			{
				int nextTopicIndex = App.Instance.MapModel.FirstUncompletedTopicIndexInPackage(AppSettings.Instance.UserSettings.LastOpenedPackage);

				if (nextTopicIndex < 0)
				{
					nextTopicIndex = _topicsGroupController.TopicsList.Count - 1;
				}

				ApplyNextActiveTopic(nextTopicIndex);

				var nextTopicController = _topicsGroupController.TopicsList[nextTopicIndex];
				var nextTopic = App.Instance.MapModel.GetTopic(nextTopicController.TopicID);

				if (nextTopic.IsOwned && nextTopic.IsOrderByTopic && !nextTopic.IsFree)
				{
					yield return new WaitForSeconds(0.5f);

					var package = App.Instance.MapModel.GetPackageByTopic(nextTopic.Id);
					var index = package.TopicsList.FindIndex(t => t.Id == nextTopic.Id);
					// Without day splitting, the clock depends on ProgressBlocker. With day
					// splitting, it depends on position: for example, if 3 topics can be unlocked,
					// index 3 gets the clock and index 2 unlocks.
					bool condition = !AppConfig.Instance.GetPackageSettings(package.Id).SplitByDays ?
						ProgressBlocker.Instance.TopicHasActiveBlocker(nextTopicController.TopicID) :
						index >= App.Instance.MapModel.GetNumOfTopicThatCanBeUnlocked(package.Id);
					if (condition)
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

		private void InitPackages()
		{
			// Destroys and removes the controllers of packages the model marks as not visible,
			// before any index is taken.
			foreach (var packageID in App.Instance.MapModel.PackagesList)
			{
				if (!App.Instance.MapModel.PackageVisible(packageID))
				{
					int indexOf = _packagesList.FindIndex((p) => p.PackageID == packageID);
					Destroy(_packagesList[indexOf].gameObject);
					_packagesList.RemoveAt(indexOf);
				}
			}

			// Init packages
			_currentSelectedPackageIndex = GetCurrentPackageIndex();
			if (_currentSelectedPackageIndex >= _packagesList.Count)
			{
				_currentSelectedPackageIndex = 0;
			}

			int counter = 0;

			// Spacing depends on aspect only for new users; everyone else gets 3.73. An unknown
			// aspect throws.
			float packageInterval = PACKAGE_INTERVAL_NON_WIDE;

			if (AppSettings.Instance.UserProfile.IsNewUser)
			{
				switch (AppSettings.Instance.ScreenAspect)
				{
					case AppSettings.ScreenAspects.Narrow:
						packageInterval = PACKAGE_INTERVAL_NON_WIDE;
						break;
					case AppSettings.ScreenAspects.Wide:
						packageInterval = PACKAGE_INTERVAL_WIDE;
						break;
					case AppSettings.ScreenAspects.ExtraWide:
						packageInterval = PACKAGE_INTERVAL_EXTRA_WIDE;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			foreach (MapPackageController package in _packagesList)
			{
				package.transform.position = new Vector3(packageInterval * counter, package.transform.position.y, package.transform.position.z);

				counter++;
			}

			foreach (MapPackageController package in _packagesList)
			{
				package.Init();
			}

			_packagesList[_currentSelectedPackageIndex].IsSelected = true;

			// Builds the selected package's topics, starting at topic 0, then hides them until a
			// package is unpacked.
			SetupTopicsInPackage(_currentSelectedPackageIndex, 0, false);

			_topicsGroupController.gameObject.SetActive(false);
		}

		private void SetupTopicsInPackage(int selectedPackage, int selectedTopic, bool topicWasFirstCompleted)
		{
			// Parenting the topics group to the package at local zero makes the group follow that
			// package's transform.
			_topicsGroupController.transform.SetParent(_packagesList[selectedPackage].transform);
			_topicsGroupController.transform.localPosition = Vector3.zero;

			MapPackageModel packageModel = App.Instance.MapModel.GetPackage(_packagesList[selectedPackage].PackageID);

			_topicsGroupController.SetupTopicsForPackage(packageModel, selectedTopic, topicWasFirstCompleted);
		}

		/// <summary>
		/// Returns the topic's position in the package model's list, or -1 for an empty ID, an
		/// unknown package or a topic not in that package.
		/// </summary>
		private int GetTopicIndexInPackage(string topicID, string packageID)
		{
			if (!string.IsNullOrEmpty(topicID))
			{
				var package = App.Instance.MapModel.GetPackage(packageID);
				if (package != null)
				{
					int topicIndex = 0;
					foreach (var topic in package.TopicsList)
					{
						if (topic.Id == topicID)
						{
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
			int currentPackgeIndex = 0;

			if (!string.IsNullOrEmpty(AppSettings.Instance.UserSettings.LastOpenedPackage))
			{
				currentPackgeIndex = _packagesList.FindIndex(p => p.PackageID == AppSettings.Instance.UserSettings.LastOpenedPackage);
			}

			// FindIndex gives -1 for a package that is no longer in the list; clamping falls back
			// to the first package.
			return Math.Max(0, currentPackgeIndex);
		}

		private void OnMouseDown()
		{
			_pressed = true;
			_momentum = 0.0f;
			_swipePath = 0.0f;
			// Clearing _springTrans stops any running snap, so the camera stays under the finger.
			_prevPlanePos = CalcPosOnPlane();
			_springTrans = null;
		}

		private void OnMouse()
		{
			float posOnPlane = CalcPosOnPlane();
			// The sign is reversed (previous minus current), so the camera moves opposite to the
			// pointer, as if the content is being dragged. The frame that crosses the threshold
			// only starts dragging; it does not move the camera.
			float swipeDelta = _prevPlanePos - posOnPlane;
			_swipePath += swipeDelta;

			if (_dragging)
			{
				OnDrag(swipeDelta);
			}
			else if (Mathf.Abs(_swipePath) >= SWIPE_TRESHOLD)
			{
				_dragging = true;
			}

			_prevPlanePos = CalcPosOnPlane();
		}

		private void OnMouseUp()
		{
			_pressed = false;
			if (_dragging)
			{
				App.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
				_dragging = false;
				// A plain click never set _dragging, so it causes no snap and no sound here.
				CalcNextActivePoint();
			}
		}

		private void OnDrag(float delta)
		{
			// This works out to momentum + 0.67 * delta; for example, 0 and 0.3 give 0.201.
			_momentum = Mathf.Lerp(_momentum, _momentum + delta * 1.0f, 0.67f);

			_camera.transform.localPosition = _camera.transform.localPosition + new Vector3(delta, 0, 0);
		}

		private void CalcNextActivePoint()
		{
			// Squaring keeps the sign but makes fast flicks reach further. Momentum 0.5 projects
			// 0.25 units, and -0.5 projects -0.25. Zero momentum takes the -1 sign but still
			// projects 0.
			var sign = _momentum > 0.0f ? 1 : -1;
			float swipeDir = _momentum * _momentum * sign;

			if (CurrCameraMode == CameraMode.package)
			{
				int nextPackageIndex = FindNearestPackageIndex(_camera.transform.position.x + swipeDir);
				ApplyNextActivePackage(nextPackageIndex);
			}
			else
			{
				int nextTopicIndex = FindNearestTopicIndex(_camera.transform.position.x + swipeDir);
				ApplyNextActiveTopic(nextTopicIndex);
			}
		}

		/// <summary>
		/// Linear scan with a strict comparison, so a tie keeps the lower index. The list must not
		/// be empty.
		/// </summary>
		private int FindNearestPackageIndex(float posX)
		{
			var nearest = _packagesList[0].gameObject;
			int index = 0;

			for (int i = 1; i < _packagesList.Count; i++)
			{
				var next = _packagesList[i].gameObject;

				float distanceOfNextObj = Mathf.Abs(next.transform.position.x - posX);
				float distanceOfNearestObj = Mathf.Abs(nearest.transform.position.x - posX);

				if (distanceOfNextObj < distanceOfNearestObj)
				{
					nearest = next;
					index = i;
				}
			}

			return index;
		}

		private int FindNearestTopicIndex(float posX)
		{
			var nearest = _topicsGroupController.TopicsList[0].gameObject;
			int index = 0;

			for (int i = 1; i < _topicsGroupController.TopicsList.Count; i++)
			{
				var next = _topicsGroupController.TopicsList[i].gameObject;

				float distanceOfNextObj = Mathf.Abs(next.transform.position.x - posX);
				float distanceOfNearestObj = Mathf.Abs(nearest.transform.position.x - posX);

				if (distanceOfNextObj < distanceOfNearestObj)
				{
					nearest = next;
					index = i;
				}
			}

			return index;
		}

		/// <summary>
		/// Setting _springTrans makes UpdateDrag snap the camera to this package. All flags are
		/// cleared first, so only one package ever shows as selected. The index is stored for later
		/// unpack and pack calls.
		/// </summary>
		public void ApplyNextActivePackage(int packageIndex)
		{
			_springTrans = _packagesList[packageIndex].transform;

			foreach (var package in _packagesList)
			{
				package.IsSelected = false;
				package.IsFlagShown = false;
				package.IsPurchaseHighlightShown = false;
			}

			_currentSelectedPackageIndex = packageIndex;

			_packagesList[packageIndex].IsSelected = true;
			_packagesList[packageIndex].IsFlagShown = true;
			_packagesList[packageIndex].IsPurchaseHighlightShown = App.Instance.MapModel.GetPackage(_packagesList[packageIndex].PackageID).Owned;
		}

		/// <summary>
		/// Marks the topic as the snap target and the only selected topic; the package index is
		/// left unchanged.
		/// </summary>
		public void ApplyNextActiveTopic(int topicIndex)
		{
			_springTrans = _topicsGroupController.TopicsList[topicIndex].transform;

			foreach (var topic in _topicsGroupController.TopicsList)
			{
				topic.IsSelected = false;
			}

			_topicsGroupController.TopicsList[topicIndex].IsSelected = true;
		}

		/// <summary>
		/// Does nothing for packages whose settings disable the reward screen. Hiding ignores
		/// force.
		/// </summary>
		private void ProcessFunLoopButton(bool show, bool force = false)
		{
			if (AppConfig.Instance.GetPackageSettings(_packagesList[_currentSelectedPackageIndex].PackageID).RewardScreenAvailable)
			{
				if (show)
				{
					_funLoopButton.Show(force);
				}
				else
				{
					_funLoopButton.Hide();
				}
			}
		}

		/// <summary>
		/// Returns the x of the pointer ray's hit on the drag plane, or 0 if the ray does not hit
		/// it.
		/// </summary>
		private float CalcPosOnPlane()
		{
			Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
			float rayDist = 0.0f;

			if (_dragPlane.Raycast(ray, out rayDist))
			{
				return ray.GetPoint(rayDist).x;
			}
			else
			{
				return 0.0f;
			}
		}

		private void UpdateInput()
		{
			// These are else-if checks, so the press frame calls only OnMouseDown; OnMouse runs on
			// later held frames, and OnMouseUp runs on the release frame.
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
			if (!_initialized)
			{
				return;
			}

			// While locked, input is not read, but snapping and swipe animations keep updating.
			if (!InputLocked)
			{
				UpdateInput();
			}

			UpdateDrag();
			UpdateSwipeAnimations();
		}

		private void UpdateDrag()
		{
			if (!_pressed && _springTrans != null)
			{
				float newX = SpringMath.SpringLerp(_camera.transform.position.x, _springTrans.position.x, SPRING_STRENGTH, Time.deltaTime);
				_camera.transform.position = new Vector3(newX, _camera.transform.position.y, _camera.transform.position.z);

				// The target is dropped within 0.01 units, ending the snap. Momentum keeps being
				// damped every frame.
				if (Mathf.Abs(_camera.transform.position.x - _springTrans.position.x) < 0.01f)
				{
					_springTrans = null;
				}
			}

			SpringMath.SpringDampen(ref _momentum, 9.0f, Time.deltaTime);
		}

		private void UpdateSwipeAnimations()
		{
			if (CurrCameraMode == CameraMode.package)
			{
				for (var i = 0; i < _packagesList.Count; i++)
				{
					var package = _packagesList[i];
					float distance = package.transform.position.x - _camera.transform.position.x;
					// This simplifies to distance / start distance, clamped. With a start distance
					// of 5, an item 2.5 units to the right gives 0.5, and one 10 units to the left
					// gives -1.
					float percentage = 1 - (_packagesAnimationStartDistance - distance) / _packagesAnimationStartDistance;
					percentage = Mathf.Clamp(percentage, -1f, 1f);

					package.UpdateAnimationPosition(percentage, _packageSwipeAnimClip);
					_packageTitlesGroupController.UpdateAnimationPosition(percentage, i);
				}
			}
			else
			{
				for (var i = 0; i < _topicsGroupController.TopicsList.Count; i++)
				{
					var topic = _topicsGroupController.TopicsList[i];
					float distance = topic.transform.position.x - _camera.transform.position.x;
					float percentage = 1 - (_topicsAnimationStartDistance - distance) / _topicsAnimationStartDistance;
					percentage = Mathf.Clamp(percentage, -1f, 1f);

					topic.UpdateAnimationPosition(percentage, _topicSwipeAnimClip);
					_topicTitlesGroupController.UpdateAnimationPosition(percentage, i);
				}
			}
		}

		/// <summary>
		/// The two transition states make the unpack and pack coroutines ignore calls while a
		/// transition is running.
		/// </summary>
		public enum CameraMode
		{
			package,
			package_to_topic,
			topic,
			topic_to_package
		}
	}
}

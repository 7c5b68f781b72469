/*
 * Controls one topic tile on the map. Init picks a state (Play, Completed, Blocker or Lock) from
 * the topic and package model. MoveUnpack slides the tile out and fires the matching animator
 * trigger, and MovePack hides it and slides it back. In Blocker state, Update refreshes a
 * countdown based on the last server time; when it reaches zero on an unpacked tile, the camera
 * focuses on it and the tile switches to Play. A first tap focuses the tile; a second starts the
 * topic, nudges a locked tile, or offers a purchase dialog that leads to the main menu.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Dramevio.PreSchool.Map
{
    public class MapTopicController : MonoBehaviour
    {
        /// <summary>
        /// In MoveUnpack each state fires its own animator trigger: play, replay, locked or
        /// clocked.
        /// </summary>
        private enum TopicState
        {
            Play,
            Completed,
            Blocker,
            Lock
        }
        [SerializeField]
        public string TopicID = string.Empty;

        [SerializeField]
        private Tappable _tappable;
        [SerializeField]
        private GameObject _swipeContainer;
        [SerializeField]
        private MeshRenderer _iconRenderer;
        [SerializeField]
        private Animator _topicStateAnimator;
        [SerializeField]
        private TextMesh _blockerTime;
        /// <summary>
        /// This is a public backing field, and writing it directly skips the animator's centered
        /// flag that the IsSelected setter also sets.
        /// </summary>
        public bool _isSelected;

        /// <summary>
        /// Real time at Start, truncated to whole seconds. CurrTime adds the seconds elapsed since
        /// then to the last server time.
        /// </summary>
        private long _startSeconds;

        private TopicState _state = TopicState.Lock;

        /// <summary>
        /// Gates UpdateTimer in Update. It is set when the tile enters Blocker, and cleared by
        /// MovePack or once the countdown ends on an unpacked tile.
        /// </summary>
        private bool _updateBlockerText = false;

        /// <summary>
        /// Cache for PackageID. Init clears it so that the package is looked up again for the new
        /// topic.
        /// </summary>
        private string _packageID = string.Empty;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                _topicStateAnimator.SetBool("centered", value);
            }
        }

        private string PackageID
        {
            get
            {
                if (string.IsNullOrEmpty(_packageID))
                {
                    _packageID = App.Instance.MapModel.GetPackageByTopic(TopicID).Id;
                }
                return _packageID;
            }
        }

        /// <summary>
        /// Handle of the looping timer sound, kept so that StopClockSound can stop it; it is null
        /// while no timer sound is playing.
        /// </summary>
        private AudioClip _clockAudioClip = null;

        public void Start()
        {
            _tappable.OnSubmitAction += OnSubmitAction;

            _startSeconds = (long)Time.realtimeSinceStartup;
        }

        public void Update()
        {
            if (_updateBlockerText)
            {
                UpdateTimer();
            }
        }

        public void OnDestroy()
        {
            StopClockSound();
        }

        /// <summary>
        /// Init can rebind the tile to a different topic, so the cached package id is reset first.
        /// The icon texture goes on the renderer's second material.
        /// </summary>
        public void Init(string topicID, Texture texture, bool needShowUnlockingAnimation)
        {
            _packageID = string.Empty;
            TopicID = topicID;
            _iconRenderer.materials[1].mainTexture = texture;
            var topicModel = App.Instance.MapModel.GetTopic(TopicID);
            if (topicModel == null)
            {
                UnityEngine.Debug.LogError("topic not found " + TopicID);
                // A missing topic returns here, leaving the earlier state and selection unchanged.
                return;
            }
            // Checks run in order. Not owned gives Lock, completed gives Completed, and free or
            // not ordered by topic gives Play. Unlocked goes on to the blocker checks, and
            // anything else stays Lock.
            _state = TopicState.Lock;
            if (!topicModel.IsOwned)
            {
                _state = TopicState.Lock;
            }
            else if (topicModel.IsCompleted)
            {
                _state = TopicState.Completed;
            }
            else if (!topicModel.IsOrderByTopic || topicModel.IsFree)
            {
                _state = TopicState.Play;
            }
            else if (topicModel.IsUnlocked)
            {
                var packageSettings = AppConfig.Instance.GetPackageSettings(PackageID);
                // With SplitByDays, a topic plays only when its index in the package is below the
                // number that can be unlocked. For example, with 3 unlockable, indices 0 to 2 play
                // and index 3 shows the clock.
                if (packageSettings.SplitByDays)
                {
                    var topicIndex = App.Instance.MapModel.GetPackage(PackageID).TopicsList.FindIndex(t => t.Id == topicID);
                    if (topicIndex < App.Instance.MapModel.GetNumOfTopicThatCanBeUnlocked(PackageID))
                    {
                        _state = TopicState.Play;
                    }
                    else
                    {
                        _state = TopicState.Blocker;
                        _updateBlockerText = true;
                    }
                }
                else
                {
                    // Without SplitByDays, the ProgressBlocker decides per topic.
                    if (ProgressBlocker.Instance.TopicHasActiveBlocker(topicID))
                    {
                        _state = TopicState.Blocker;
                        _updateBlockerText = true;
                    }
                    else
                    {
                        _state = TopicState.Play;
                    }
                }
            }

            // Forces Lock after all other checks, so MoveUnpack fires the locked trigger and a
            // later Unlock or ShowClock can animate the change.
            if (needShowUnlockingAnimation)
            {
                _state = TopicState.Lock;
            }
            // The setter also clears the animator's centered flag.
            IsSelected = false;
        }

        public void UpdateAnimationPosition(float scale, AnimationClip swipeAnimClip)
        {
            // The clip time is (scale + 1) / 2, so scale -1 to 1 maps to 0 to 1 second of the
            // clip.
            swipeAnimClip.SampleAnimation(_swipeContainer, (scale + 1) / 2);
        }

        /// <summary>
        /// Unless force is set, first moves Z linearly to 0 over timeMoveZ; for example, start Z 2
        /// with timeMoveZ 0.5 reaches Z 1 after 0.25 seconds. It then fires the state trigger and
        /// runs the three curves until the longest ends, or jumps straight to their end values when
        /// forced. Finally it marks the tile unpacked.
        /// </summary>
        public IEnumerator MoveUnpack(
            AnimationCurve moveCurveX, AnimationCurve moveCurveY, AnimationCurve moveCurveZ,
            float destPosX, float destPosY, float timeMoveZ,
            bool force = false)
        {
            Vector3 start;
            // Move on Z (forward / back)

            start = transform.localPosition;

            if (!force)
            {
                var dt = 0f;
                while (dt < timeMoveZ)
                {
                    dt += Time.deltaTime;
                    float posZ = start.z - start.z * dt / timeMoveZ;
                    transform.localPosition = new Vector3(start.x, start.y, posZ);

                    yield return null;
                }
            }

            switch (_state)
            {
                case TopicState.Play:
                    _topicStateAnimator.SetTrigger("play");
                    break;
                case TopicState.Completed:
                    _topicStateAnimator.SetTrigger("replay");
                    break;
                case TopicState.Lock:
                    _topicStateAnimator.SetTrigger("locked");
                    break;
                case TopicState.Blocker:
                    // The loop flag keeps the timer sound playing until StopClockSound stops it.
                    _clockAudioClip = App.Instance.SoundPlayer.PlaySound("sfx/map_timer", true);
                    _topicStateAnimator.SetTrigger("clocked");
                    break;
            }


            start = transform.localPosition;
            // Each curve's duration is the time of its last key, so every curve needs at least one
            // key.
            float moveTimeX = moveCurveX[moveCurveX.length - 1].time;
            float moveTimeY = moveCurveY[moveCurveY.length - 1].time;
            float moveTimeZ = moveCurveZ[moveCurveZ.length - 1].time;
            float maxTime = Mathf.Max(moveTimeX, moveTimeY, moveTimeZ);
            if (force)
            {
                //  fits to correct position
                var curveValueX = moveCurveX.Evaluate(moveTimeX);
                var curveValueY = moveCurveY.Evaluate(moveTimeY);
                var curveValueZ = moveCurveZ.Evaluate(moveTimeZ);
                // X and Y move from the start toward the destination by the curve value; for
                // example, start X 0, destination 10 and value 0.5 give 5. Z takes the curve value
                // itself as its position.
                var posX = start.x + (destPosX - start.x) * curveValueX;
                var posY = start.y + (destPosY - start.y) * curveValueY;
                var posZ = curveValueZ;
                transform.localPosition = new Vector3(posX, posY, posZ);
            }
            else
            {
                //  show unpack animation
                var dt = 0f;
                while (dt < maxTime)
                {
                    dt += Time.deltaTime;

                    // Each axis is clamped to its own duration, so a shorter curve holds its end
                    // value while the longest one finishes.
                    var curveValueX = moveCurveX.Evaluate(Mathf.Min(dt, moveTimeX));
                    var curveValueY = moveCurveY.Evaluate(Mathf.Min(dt, moveTimeY));
                    var curveValueZ = moveCurveZ.Evaluate(Mathf.Min(dt, moveTimeZ));
                    var posX = start.x + (destPosX - start.x) * curveValueX;
                    var posY = start.y + (destPosY - start.y) * curveValueY;
                    var posZ = curveValueZ;
                    transform.localPosition = new Vector3(posX, posY, posZ);

                    yield return null;
                }
            }
            // UpdateTimer starts the unlock sequence only once this is true.
            _unpacked = true;
        }

        private bool _unpacked = false;
        /// <summary>
        /// Stops the timer sound and the countdown, fires hide and waits timeMoveZ. It then runs
        /// the curves with Z blended toward destPosZ1, and finally moves Z linearly from there to
        /// destPosZ2.
        /// </summary>
        public IEnumerator MovePack(
            AnimationCurve moveCurveX, AnimationCurve moveCurveY, AnimationCurve moveCurveZ,
            float destPosX, float destPosY, float destPosZ1, float destPosZ2, float timeMoveZ)
        {
            Vector3 start;

            _unpacked = false;
            StopClockSound();
            _updateBlockerText = false;
            _topicStateAnimator.SetTrigger("hide");

            yield return new WaitForSeconds(timeMoveZ);

            // Move on XY
            start = transform.localPosition;
            float moveTimeX = moveCurveX[moveCurveX.length - 1].time;
            float moveTimeY = moveCurveY[moveCurveY.length - 1].time;
            float moveTimeZ = moveCurveZ[moveCurveZ.length - 1].time;

            float maxTime = Mathf.Max(moveTimeX, moveTimeY, moveTimeZ);

            var dt = 0f;
            while (dt < maxTime)
            {
                dt += Time.deltaTime;

                var curveValueX = moveCurveX.Evaluate(Mathf.Min(dt, moveTimeX));
                var curveValueY = moveCurveY.Evaluate(Mathf.Min(dt, moveTimeY));
                var curveValueZ = moveCurveZ.Evaluate(Mathf.Min(dt, moveTimeZ));
                var posX = start.x + (destPosX - start.x) * curveValueX;
                var posY = start.y + (destPosY - start.y) * curveValueY;
                // Unlike MoveUnpack, Z here blends from the start toward destPosZ1 rather than
                // taking the curve value directly.
                var posZ = start.z + (destPosZ1 - start.z) * curveValueZ;
                transform.localPosition = new Vector3(posX, posY, posZ);

                yield return null;
            }

            // Move on Z (forward / back)
            start = transform.localPosition;
            dt = 0f;
            while (dt < timeMoveZ)
            {
                dt += Time.deltaTime;
                // For example, Z 0 moving to a destPosZ2 of 4 over 0.5 seconds is at 2 after 0.25
                // seconds.
                float posZ = start.z + (destPosZ2 - start.z) * dt / timeMoveZ;
                transform.localPosition = new Vector3(start.x, start.y, posZ);

                yield return null;
            }
        }

        public void Unlock()
        {
            // Does nothing when already in Play. Otherwise only the state and the trigger change,
            // and stopping the timer sound is left to the caller.
            if (_state != TopicState.Play)
            {
                _state = TopicState.Play;
                _topicStateAnimator.SetTrigger("play");
            }
        }

        /// <summary>
        /// The timer sound and the countdown start only on the change into Blocker, so repeated
        /// calls do not start a second sound.
        /// </summary>
        public void ShowClock()
        {
            if (_state != TopicState.Blocker)
            {
                _state = TopicState.Blocker;
                _clockAudioClip = App.Instance.SoundPlayer.PlaySound("sfx/map_timer", true);
                _topicStateAnimator.SetTrigger("clocked");
                _updateBlockerText = true;
            }
        }

        private void UpdateTimer()
        {
            // Does nothing unless the countdown text is active and the tile is in Blocker.
            if (_blockerTime.gameObject.activeSelf && _state == TopicState.Blocker)
            {

                DateTime? endTime = null;
                var settings = AppConfig.Instance.GetPackageSettings(PackageID);
                if (settings.SplitByDays)
                {
                    // LastServerTime is read as milliseconds since the Unix epoch. ToLocalTime
                    // treats this unspecified-kind value as UTC, and the end time is the next
                    // local midnight.
                    DateTime dt = new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds(ProgressBlocker.Instance.LastServerTime);
                    DateTime lt = dt.ToLocalTime();
                    endTime = lt.Date.AddDays(1);
                }
                else
                {
                    // For topics not split by days, the end time comes from the ProgressBlocker;
                    // when there is none, the text is left unchanged.
                    var end = ProgressBlocker.Instance.BlockEndTime(TopicID);
                    if (end != null)
                        endTime = end.Value;
                }

                if (endTime != null)
                {
                    var time = endTime.Value - CurrTime();
                    // At zero the text shows 00:00:00. On an unpacked tile, updates stop and the
                    // unlock sequence starts once; otherwise the check repeats each frame until
                    // MoveUnpack marks the tile unpacked.
                    if (time.TotalSeconds <= 0)
                    {
                        _blockerTime.text = "00:00:00";
                        if (_unpacked)
                        {
                            _updateBlockerText = false;
                            StartCoroutine(ShowTopicUnlock());
                        }
                    }
                    else
                    {
                        // Hours, minutes and seconds each get two digits; for example, 1 h 2 min 3
                        // s gives 01:02:03.
                        _blockerTime.text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
                    }
                }
            }
        }

        private IEnumerator ShowTopicUnlock()
        {
            // Waits for the camera to focus on the tile before the sound and state change, so the
            // unlock happens in view, and then tells the blocker that the user has seen the topic
            // wake.
            yield return StartCoroutine(SwipeCamera.Instance.FocusOnTopic());
            StopClockSound();
            App.Instance.SoundPlayer.PlaySound("sfx/map_unlock_topic");
            Unlock();
            ProgressBlocker.Instance.SetAwakingSeenByUser(TopicID);
        }

        /// <summary>
        /// Estimates server time as the last server time in local time plus whole seconds of real
        /// time since Start. For example, 90 seconds after Start it returns that time plus 90
        /// seconds.
        /// </summary>
        DateTime CurrTime()
        {
            long temp = (long)Time.realtimeSinceStartup - _startSeconds;
            DateTime dt = Timestamp.TimestampToTime(ProgressBlocker.Instance.LastServerTime).ToLocalTime();
            return dt.AddSeconds(temp);
        }

        private void OnSubmitAction(Tappable obj, Gesture gesture)
        {
            // Taps are ignored while the camera has input locked.
            if (SwipeCamera.Instance.InputLocked)
            {
                return;
            }

            // A tap on an unselected tile only focuses the camera on it; a tap on the selected
            // tile acts on it.
            if (!IsSelected)
            {
                SwipeCamera.Instance.FocusOnTopicByClick(TopicID);
            }
            else
            {
                var topicModel = App.Instance.MapModel.GetTopic(TopicID);
                var packageModel = App.Instance.MapModel.GetPackageByTopic(TopicID);
                var topicIndex = packageModel.TopicsList.IndexOf(topicModel);
                var isTopicLimited = false;
                // A topicLimit of -1 means no limit. With a limit of 2, for example, indices 0 and
                // 1 are allowed and index 2 is limited.
                if (packageModel.topicLimit > -1)
                {
                    isTopicLimited = topicIndex > packageModel.topicLimit - 1;
                }

                // Playable or completed topics start. Locked ones play the locked sound and tap
                // animation and refocus the camera, while clocked ones only play the sound and
                // animation.
                if ((!isTopicLimited) && (topicModel.IsFree || topicModel.Package.Owned))
                {
                    if (_state == TopicState.Play || _state == TopicState.Completed)
                    {
                        StartCoroutine(StartTopic());
                    }
                    else if (_state == TopicState.Lock)
                    {
                        App.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                        _topicStateAnimator.SetTrigger("tap");

                        StartCoroutine(SwipeCamera.Instance.FocusOnTopic());
                    }
                    else if (_state == TopicState.Blocker)
                    {
                        App.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                        _topicStateAnimator.SetTrigger("tap");
                    }
                }
                else
                {
                    // Limited or unowned topics get a confirm dialog, and confirming leads to the
                    // main menu.
                    Dialog.ShowTwoButtonDialog(LocalizationManager.GetString("talkingPetsUI", "confirm"),
                        LocalizationManager.GetString("talkingPetsUI", "map_buy_to_play_message"),
                        Dialog.ButtonType.Confirm, Dialog.ButtonType.Cancel,
                        () =>
                        {
                            // Locks camera input so that further taps return early while the
                            // window closes and the scene changes.
                            SwipeCamera.Instance.InputLocked = true;
                            App.Instance.WindowManager.HideWindow(() =>
                            {
                                StartCoroutine(GotoMaionMenu_cor());
                            });

                        },
                    () =>
                    {
                        App.Instance.WindowManager.HideWindow();
                    });
                }
            }
        }

        /// <summary>
        /// The current scene must be a MapScene, because the cast result is used without a null
        /// check.
        /// </summary>
        private IEnumerator GotoMaionMenu_cor()
        {
            ((Scene.Instance as MapScene)).ShowOverload();
            yield return new WaitForSeconds(1f);
            NavigationService.Navigate("MainMenuScene");
        }

        private IEnumerator StartTopic()
        {
            // A blocked session shows the session blocked window and stays on the map.
            if (SessionBlocker.Instance.CurrentSessionBlocked)
            {
                App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowSessionBlocked, true);
            }
            else
            {
                AnalyticsService.CloseTopicSelectorEvent(PackageID);
                if (UnityEngine.EventSystems.EventSystem.current != null)
                {
                    // Disabling the EventSystem stops further UI input during the one-second wait.
                    UnityEngine.EventSystems.EventSystem.current.enabled = false;
                }
                // Stores the topic before navigating, and the next scene receives the topic id
                // with MAP as the previous scene.
                AppSettings.Instance.UserSettings.LastOpenedTopic = TopicID;
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                ((Scene.Instance as MapScene)).ShowOverload();

                yield return new WaitForSeconds(1f);

                var data = new LessonSelectScene.LessonSelectSceneContext
                {
                    TopicId = TopicID,
                    NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.MAP
                };
                NavigationService.Navigate("lesson_select_scene", data);
            }
        }

        private void StopClockSound()
        {
            // Clears the handle after stopping, so repeated calls do nothing.
            if (_clockAudioClip != null)
            {
                App.Instance.SoundPlayer.StopSound(_clockAudioClip);
                _clockAudioClip = null;
            }
        }
    }
}

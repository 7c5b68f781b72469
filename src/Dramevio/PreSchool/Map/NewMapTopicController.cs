/*
 * Runs one topic tile on a swipeable map. Init reads the topic model and picks a display state:
 * locked, playable, completed, or blocked by a clock. Coroutines, started by whatever owns the
 * tile, move it out of and back into a packed position, and Animator triggers show the state.
 * While the tile is blocked and unpacked, Update refreshes a countdown based on the last server
 * time plus elapsed real time; at zero the tile focuses the camera, plays an unlock sound and
 * becomes playable. Tapping an unselected tile focuses the camera on it; tapping the selected tile
 * starts the lesson, gives locked feedback, or shows a login or purchase dialog.
 */
namespace Dramevio.PreSchool.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Dramevio.Core;
    using Dramevio.PreSchool.Model;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class NewMapTopicController : MonoBehaviour
    {
        [SerializeField]
        public string TopicID = string.Empty;

        [SerializeField]
        private Tappable _tappable = null;

        [SerializeField]
        private GameObject _swipeContainer = null;

        [SerializeField]
        private MeshRenderer _iconRenderer = null;

        [SerializeField]
        private Animator _topicStateAnimator = null;

        [SerializeField]
        private TextMesh _blockerTime = null;

        /// <summary>
        /// Setting this field directly skips the Animator "centered" update that the IsSelected
        /// setter does.
        /// </summary>
        public bool _isSelected = false;

        /// <summary>
        /// Real time at Start, cut to whole seconds; CurrTime subtracts it to count seconds elapsed
        /// since Start.
        /// </summary>
        private long _startSeconds = 0;
        /// <summary>
        /// Lets UpdateTimer run each frame. It is set when the state becomes Blocker and cleared by
        /// MovePack or when an expired countdown starts the unlock.
        /// </summary>
        private bool _updateBlockerText = false;
        /// <summary>
        /// Handle of the clock sound that is playing, or null when none is, which makes
        /// StopClockSound do nothing.
        /// </summary>
        private AudioClip _clockAudioClip = null;
        /// <summary>
        /// True from the end of MoveUnpack until MovePack starts; the unlock sequence is only
        /// started while this is true.
        /// </summary>
        private bool _unpacked = false;

        private TopicState _state = TopicState.Lock;

        private enum TopicState
        {
            Play, Completed, Blocker, Lock
        }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                // Keeps the Animator "centered" bool equal to the selection flag, so
                // _topicStateAnimator must be assigned before this setter runs.
                this._topicStateAnimator.SetBool("centered", value);
            }
        }

        public void Start()
        {
            this._tappable.OnSubmitAction += this.OnSubmitAction;
            // The fraction is dropped, so every later elapsed-time value is in whole seconds.
            this._startSeconds = (long)Time.realtimeSinceStartup;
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

        public void Init(string topicID, Texture texture, bool needShowUnlockingAnimation)
        {
            this.TopicID = topicID;

            // The icon goes on the renderer's second material, so the renderer needs at least two
            // materials.
            this._iconRenderer.materials[1].mainTexture = texture;

            MapTopicModel topic = App.Instance.MapModel.GetTopic(this.TopicID);
            if (topic == null)
            {
                // The texture is already set at this point, but the state and the selection are
                // left as they were.
                Debug.LogError("topic not found " + this.TopicID);
                return;
            }

            // Checks run in priority order: not owned gives Lock; owned and completed gives
            // Completed; free, or not ordered by topic, gives Play; unlocked gives Blocker or Play
            // depending on an active blocker. An owned, ordered, non-free topic that is not
            // unlocked stays Lock.
            this._state = TopicState.Lock;
            if (!topic.IsOwned)
            {
                this._state = TopicState.Lock;
            }
            else if (topic.IsCompleted)
            {
                this._state = TopicState.Completed;
            }
            else if (!topic.IsOrderByTopic || topic.IsFree)
            {
                this._state = TopicState.Play;
            }
            else if (topic.IsUnlocked)
            {
                if (Blocker.ProgressBlocker.Instance.TopicHasActiveBlocker(topicID))
                {
                    this._state = TopicState.Blocker;
                    this._updateBlockerText = true;
                }
                else
                {
                    this._state = TopicState.Play;
                }
            }

            // Forcing Lock lets a later Unlock call play the unlocking transition. UpdateTimer
            // still checks for the Blocker state, so a countdown flag left on by the branch above
            // shows nothing.
            if (needShowUnlockingAnimation)
                this._state = TopicState.Lock;


            // Going through the property also resets the Animator "centered" bool.
            this.IsSelected = false;
        }

        public void UpdateAnimationPosition(float scale, AnimationClip swipeAnimClip)
        {
            // Maps scale from -1..1 to a sample time of 0..1: -1 gives 0, 0 gives 0.5 and 1 gives
            // 1.
            swipeAnimClip.SampleAnimation(_swipeContainer, (scale + 1) / 2);
        }

        /// <summary>
        /// Without force, the tile first slides its z to 0 over timeMoveZ, then fires the state
        /// trigger, then follows the curves frame by frame. With force, no yield is reached, so
        /// everything finishes in one step at the curves' end values.
        /// </summary>
        public IEnumerator MoveUnpack(AnimationCurve moveCurveX, AnimationCurve moveCurveY, AnimationCurve moveCurveZ, float destPosX, float destPosY, float timeMoveZ, bool force)
        {
            Vector3 start = this.transform.localPosition;

            if (!force)
            {
                float dt = 0;
                while (dt < timeMoveZ)
                {
                    dt += Time.deltaTime;
                    // Linear toward zero: with start.z 4 and timeMoveZ 0.5, dt 0.25 gives z 2.
                    float posZ = start.z - start.z * dt / timeMoveZ;
                    this.transform.localPosition = new Vector3(start.x, start.y, posZ);
                    yield return null;
                }
            }

            // The state trigger fires only after the z slide, so the state animation starts once
            // the tile has come forward.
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
                    _clockAudioClip = App.Instance.SoundPlayer.PlaySound("sfx/map_timer", true);
                    _topicStateAnimator.SetTrigger("clocked");
                    _updateBlockerText = true;
                    break;
            }

            start = this.transform.localPosition;

            // Each curve's length is the time of its last key, so every curve needs at least one
            // key; maxTime is the longest of the three.
            float moveTimeX = moveCurveX[moveCurveX.length - 1].time;
            float moveTimeY = moveCurveY[moveCurveY.length - 1].time;
            float moveTimeZ = moveCurveZ[moveCurveZ.length - 1].time;
            float maxTime = Mathf.Max(moveTimeX, moveTimeY, moveTimeZ);

            if (force)
            {
                float curveValueX = moveCurveX.Evaluate(moveTimeX);
                float curveValueY = moveCurveY.Evaluate(moveTimeY);
                float curveValueZ = moveCurveZ.Evaluate(moveTimeZ);

                float posX = start.x + (destPosX - start.x) * curveValueX;
                float posY = start.y + (destPosY - start.y) * curveValueY;
                // Z takes the curve value itself, while X and Y use the curve as a 0..1 blend from
                // start toward their destinations.
                float posZ = curveValueZ;
                this.transform.localPosition = new Vector3(posX, posY, posZ);
            }
            else
            {
                float dt = 0;
                while (dt < maxTime)
                {
                    dt += Time.deltaTime;
                    // Clamping dt per axis holds a shorter curve at its final value while longer
                    // ones keep going. For example, if X ends at 0.3 and Z at 0.6, then at dt 0.45
                    // X is evaluated at 0.3.
                    float curveValueX = moveCurveX.Evaluate(Mathf.Min(dt, moveTimeX));
                    float curveValueY = moveCurveY.Evaluate(Mathf.Min(dt, moveTimeY));
                    float curveValueZ = moveCurveZ.Evaluate(Mathf.Min(dt, moveTimeZ));

                    float posX = start.x + (destPosX - start.x) * curveValueX;
                    float posY = start.y + (destPosY - start.y) * curveValueY;
                    float posZ = curveValueZ;
                    this.transform.localPosition = new Vector3(posX, posY, posZ);
                    yield return null;
                }
            }

            // Set only after the movement ends, with or without force, so the countdown unlock
            // cannot start while the tile is still coming in.
            _unpacked = true;
        }

        public IEnumerator MovePack(AnimationCurve moveCurveX, AnimationCurve moveCurveY, AnimationCurve moveCurveZ, float destPosX, float destPosY, float destPosZ1, float destPosZ2, float timeMoveZ)
        {
            // Cleared before anything else so a countdown that reaches zero while packing cannot
            // start the unlock sequence.
            _unpacked = false;
            StopClockSound();
            _updateBlockerText = false;
            _topicStateAnimator.SetTrigger("hide");

            // Waits timeMoveZ before moving, giving the "hide" animation time to play.
            yield return new WaitForSeconds(timeMoveZ);

            Vector3 start = this.transform.localPosition;

            float moveTimeX = moveCurveX[moveCurveX.length - 1].time;
            float moveTimeY = moveCurveY[moveCurveY.length - 1].time;
            float moveTimeZ = moveCurveZ[moveCurveZ.length - 1].time;
            float maxTime = Mathf.Max(moveTimeX, moveTimeY, moveTimeZ);

            float dt = 0;
            while (dt < maxTime)
            {
                dt += Time.deltaTime;
                float curveValueX = moveCurveX.Evaluate(Mathf.Min(dt, moveTimeX));
                float curveValueY = moveCurveY.Evaluate(Mathf.Min(dt, moveTimeY));
                float curveValueZ = moveCurveZ.Evaluate(Mathf.Min(dt, moveTimeZ));

                float posX = start.x + (destPosX - start.x) * curveValueX;
                float posY = start.y + (destPosY - start.y) * curveValueY;
                // Unlike MoveUnpack, Z here blends from start.z toward destPosZ1 rather than
                // taking the raw curve value.
                float posZ = start.z + (destPosZ1 - start.z) * curveValueZ;
                this.transform.localPosition = new Vector3(posX, posY, posZ);
                yield return null;
            }

            start = this.transform.localPosition;

            dt = 0;

            while (dt < timeMoveZ)
            {
                dt += Time.deltaTime;
                // A final linear z step from where the curves left off to destPosZ2. For example,
                // going from 1 to 3 with timeMoveZ 0.5 gives z 2 at dt 0.25.
                float posZ = start.z + (destPosZ2 - start.z) * dt / timeMoveZ;
                this.transform.localPosition = new Vector3(start.x, start.y, posZ);
                yield return null;
            }
        }

        public void Unlock()
        {
            // Already playable, so no trigger fires. From Lock, Completed or Blocker it switches
            // to Play; the clock sound is not stopped here.
            if (_state == TopicState.Play)
                return;

            _state = TopicState.Play;
            _topicStateAnimator.SetTrigger("play");
        }

        public void ShowClock()
        {
            // The guard stops a second clock sound and trigger when the tile is already blocked.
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
            // Counts down only while the text object is active and the state is Blocker; when no
            // end time comes back, the text is left unchanged.
            if (_blockerTime.gameObject.activeSelf && _state == TopicState.Blocker)
            {
                DateTime? endTime = Blocker.ProgressBlocker.Instance.BlockEndTime(TopicID);

                if (endTime != null)
                {
                    TimeSpan time = (DateTime)endTime - CurrTime();

                    if (time.TotalSeconds <= 0)
                    {
                        _blockerTime.text = "00:00:00";
                        // If the tile is still packed, the flag stays on, so the check repeats
                        // each frame and starts the unlock once, right after unpacking.
                        if (_unpacked)
                        {
                            _updateBlockerText = false;
                            StartCoroutine(ShowTopicUnlock());                            
                        }
                    }
                    else
                    {
                        // TimeSpan.Hours is only the hours part, so whole days are not shown. For
                        // example, 1 h 1 min 30 s left displays "01:01:30".
                        _blockerTime.text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
                    }
                }
            }
        }

        private IEnumerator ShowTopicUnlock()
        {
            // The camera focus finishes first, then the sound changes, the state switches to Play,
            // and the awakening is marked as seen.
            yield return StartCoroutine(NewSwipeCamera.Instance.FocusOnTopic());
            StopClockSound();
            App.Instance.SoundPlayer.PlaySound("sfx/map_unlock_topic");
            Unlock();
            Blocker.ProgressBlocker.Instance.SetAwakingSeenByUser(TopicID);
        }

        /// <summary>
        /// Local time estimated as the last server time plus the whole seconds since Start. For
        /// example, a server time of 10:00:00 with 90 s elapsed gives 10:01:30.
        /// </summary>
        private DateTime CurrTime()
        {
            int offsetMinutes = 0;
            long currSecs = (long)Time.realtimeSinceStartup - this._startSeconds;
            DateTime timeFromServer = Timestamp.TimestampToTime(Blocker.ProgressBlocker.Instance.LastServerTime).ToLocalTime();

            return timeFromServer.AddSeconds(currSecs) + TimeSpan.FromMinutes(offsetMinutes);
        }

        private void OnSubmitAction(Tappable obj, Gesture gesture)
        {
            // Taps are ignored while the camera has input locked.
            if (NewSwipeCamera.Instance.InputLocked)
                return;
            
            if (!this.IsSelected)
            {
                // The first tap on a tile only centers it; a later tap on the selected tile acts
                // on it.
                NewSwipeCamera.Instance.FocusOnTopicByClick(this.TopicID);
            }
            else
            {
                var topic = App.Instance.MapModel.GetTopic(this.TopicID);
                var package = App.Instance.MapModel.GetPackageByTopic(this.TopicID);
                var currIndex = package.TopicsList.IndexOf(topic);
                var isShowBuyDialog = false;
                // A topicLimit of -1 means no limit. Otherwise, topics at an index of topicLimit
                // or higher need purchase: with a limit of 3, index 3 gets the dialog and index 2
                // does not.
                if (package.topicLimit > -1)
                {
                    isShowBuyDialog = currIndex > package.topicLimit - 1;
                }

                // Acting on the tile needs both: being within the limit, and being free or in an
                // owned package.
                if (!isShowBuyDialog && (topic.IsFree || topic.Package.Owned))
                {
                    if (_state == TopicState.Play || _state == TopicState.Completed)
                    {
                        StartCoroutine(StartTopic());
                    }
                    else if (_state == TopicState.Lock)
                    {
                        App.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                        _topicStateAnimator.SetTrigger("tap");
                        // A locked tile also refocuses the camera; a blocked tile only gives the
                        // tap sound and animation.
                        StartCoroutine(NewSwipeCamera.Instance.FocusOnTopic());
                    }
                    else if (_state == TopicState.Blocker)
                    {
                        App.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                        _topicStateAnimator.SetTrigger("tap");
                    }
                }
                else
                {
                    // Anonymous users are asked to log in; other users are offered the purchase
                    // flow from the main menu.
                    if (Core.AppSettings.Instance.AuthSettings.IsAnonUser)
                    {
                        UI.Dialog.ShowMessageDialog(
                            Common.Localization.LocalizationManager.GetString("talkingPetsUI", "confirm"),
                            Common.Localization.LocalizationManager.GetString("talkingPetsUI", "map_login_to_play_message"),
                            UI.Dialog.WindowStyle.Blue,
                            UI.Dialog.ButtonType.Login,
                            () =>
                            {
                                // set this so that the login window open the login window instead of profile window
                                Core.NavigationService.Navigate("MainMenuScene", "open_login_window");
                                App.Instance.WindowManager.HideWindow(null, false);
                            });
                    }
                    else
                    {
                        UI.Dialog.ShowTwoButtonDialog(
                            Common.Localization.LocalizationManager.GetString("talkingPetsUI", "confirm"),
                            Common.Localization.LocalizationManager.GetString("talkingPetsUI", "map_buy_to_play_message"),
                            UI.Dialog.ButtonType.Confirm,
                            UI.Dialog.ButtonType.Cancel,
                            () =>
                            {
                                Core.NavigationService.Navigate("MainMenuScene");
                                App.Instance.WindowManager.HideWindow(null, false);
                            },
                            () =>
                            {
                                App.Instance.WindowManager.HideWindow(null, false);
                            });
                    }
                }
            }
        }

        private IEnumerator StartTopic()
        {
            // A blocked session shows its window and stops before any input is disabled.
            if (Blocker.SessionBlocker.Instance.CurrentSessionBlocked)
            {
                App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowSessionBlocked, true);
                yield break;
            }

            if (EventSystem.current != null)
            {
                // Turning off the EventSystem stops further taps during the half-second delay
                // before leaving the scene; it is not turned back on here.
                EventSystem.current.enabled = false;
            }
            // Records the topic before navigating, so the last opened topic is saved even while
            // the overlay shows.
            Core.AppSettings.Instance.UserSettings.LastOpenedTopic = this.TopicID;
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            (Core.Scene.Instance as NewMapScene).ShowOverload();

            yield return new WaitForSeconds(.5f);
            // Lesson select gets the topic id and is told the map is the scene to return to.
            var context = new LessonSelectScene.LessonSelectSceneContext
            {
                TopicId = this.TopicID,
                NavigationPreviousScene = LessonSelectScene.LessonSelectSceneContext.PreviousScene.MAP
            };
            Core.NavigationService.Navigate("lesson_select_scene", context);
        }

        private void StopClockSound()
        {
            if (_clockAudioClip != null)
            {
                App.Instance.SoundPlayer.StopSound(_clockAudioClip);
                // Clearing the handle makes repeated calls from MovePack, ShowTopicUnlock and
                // OnDestroy harmless.
                _clockAudioClip = null;
            }
        }
    }
}

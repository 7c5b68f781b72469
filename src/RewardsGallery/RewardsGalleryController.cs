/*
 * Builds the rewards gallery screen. Init hides each category tab that has no unlocked rewards,
 * fills the other tabs' scrolls with a tap callback, and picks the tab to open. Tapping a video or
 * dance tile goes through PlayVideo or PlayDancing, which lock input and start a coroutine that
 * asks AppDataProvider to withdraw stars. On success the active tab is saved under a per-user
 * PlayerPrefs key, the WithdrawStars animation runs, and NavigationService then opens the player
 * or dance scene; when stars are short or the withdraw fails, input is unlocked again. Switching
 * tabs also writes that key, so a later Init can restore it.
 */
using Dramevio.Common.DataManagment;
using Dramevio.PreSchool.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Core;
using Dramevio.Core.Video;

namespace Dramevio.PreSchool
{
    public class RewardsGalleryController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _overlay;

        [SerializeField]
        private Button _toFoxButton;

        [SerializeField]
        private Button _toAbcButton;
        
        [SerializeField]
        private Button _toJinButton;
        
        [SerializeField]
        private Button _toDanButton;

        [SerializeField]
        private RewardsGalleryScroll _foxScroll;

        [SerializeField]
        private RewardsGalleryScroll _abcScroll;
        
        [SerializeField]
        private RewardsGalleryScroll _jinScroll;
        
        [SerializeField]
        private RewardsGalleryScroll _danScroll;

        [SerializeField]
        private GameObject _foxTab;

        [SerializeField] 
        private GameObject _abcTab;

        [SerializeField]
        private GameObject _jinTab;

        [SerializeField]
        private GameObject _danTab;

        [SerializeField]
        private GameObject _panTab;

        [SerializeField]
        private FanSelectionStarProgress _starProgress;

        [SerializeField]
        private FanSelectionSwitcher _fanSwitcher;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private Text _subtitles;

        /// <summary>
        /// Tile that started the current purchase; AnimateTilePlaying reads it, so it must be set
        /// before that runs.
        /// </summary>
        private RewardsGalleryTile _currentTile;
        /// <summary>
        /// Callbacks queued for the next Update; the list is emptied after each run.
        /// </summary>
        private List<Action> _delayedAction = new List<Action>();
        /// <summary>
        /// PlayerPrefs key for the last opened tab, built in Init from the key prefix and the user
        /// ID, so each user keeps a separate choice.
        /// </summary>
        string _userKey = string.Empty;

        /// <summary>
        /// Stars taken for one dance; WithdrawStars also uses 1 as the price for any tile that is
        /// not a VideoReward.
        /// </summary>
        private const int DANCING_PRICE = 1;
        private const string DANCING_SCENE_NAME = "dance_floor";
        private const string LAST_OPENED_FUN_TAB_KEY = "last_opened_fun_tab";

        /// <summary>
        /// Call before any tile is tapped, because the tab key and scroll callbacks set here are
        /// used by every later handler. pandaFocus and danceFocus take priority over videoFocus,
        /// but only if their tab stayed visible; showUnlocking is passed to each scroll and can
        /// replace videoFocus.
        /// </summary>
        public void Init(UnlockableReward videoFocus, bool pandaFocus, bool danceFocus, bool showUnlocking = false)
        {
            _userKey = LAST_OPENED_FUN_TAB_KEY + AppSettings.Instance.AuthSettings.UserID;
            // A category with no unlocked rewards has its tab hidden and its scroll left
            // uninitialised; GetEnabledTab later relies on these activeSelf states.
            if( UnlockableRewards.Instance.GetUnlockedReward<CartoonFoxReward>().ToList().Count > 0 )
                _foxScroll.Init<CartoonFoxReward>(videoFocus, showUnlocking, PlayVideo);
            else
                _foxTab.SetActive(false);

            if (UnlockableRewards.Instance.GetUnlockedReward<CartoonAlphabetReward>().ToList().Count > 0)
                _abcScroll.Init<CartoonAlphabetReward>(videoFocus, showUnlocking, PlayVideo);
            else
                _abcTab.SetActive(false);
            
            if (UnlockableRewards.Instance.GetUnlockedReward<JingleReward>().ToList().Count > 0)
                _jinScroll.Init<JingleReward>(videoFocus, showUnlocking, PlayVideo);
            else
                _jinTab.SetActive(false);
            
            if (UnlockableRewards.Instance.GetUnlockedReward<DancingAnimalReward>().ToList().Count > 0)
                _danScroll.Init<DancingAnimalReward>(videoFocus, showUnlocking, PlayDancing);
            else
                _danTab.SetActive(false);

            // The food tab has no scroll here; it is only shown or hidden.
            if (UnlockableRewards.Instance.GetUnlockedReward<FoodReward>().ToList().Count == 0)
                _panTab.SetActive(false);

            _toFoxButton.onClick.AddListener(ToFoxTab);
            _toAbcButton.onClick.AddListener(ToAbcTab);
            _toJinButton.onClick.AddListener(ToJinTab);
            _toDanButton.onClick.AddListener(ToDanTab);

            if (showUnlocking)
            {
                VideoReward lastVideo = UnlockableRewards.Instance.GetLastUnlock<VideoReward>();
                UnlockableReward lastReward = UnlockableRewards.Instance.GetLastUnlock<UnlockableReward>();
                // The cast to object makes this a reference comparison. It is true when the latest
                // unlock of any kind is the same object as the latest video unlock, or when that
                // unlock was a stars pack; the gallery then focuses that video instead of the
                // caller's choice.
                if ((object)lastReward == lastVideo || lastReward is StarsPackReward)
                {
                    videoFocus = lastVideo;
                }
            }

            if( pandaFocus && _panTab.activeSelf )
				ToPandaTab ();
            else if (danceFocus && _danTab.activeSelf)
                ToDanTab();
            else
            {
                // Each check tests the concrete reward type of videoFocus; a video of any other
                // type falls through to the saved tab.
                if( videoFocus != null && videoFocus as CartoonFoxReward != null )
                    ToFoxTab();
                else if( videoFocus != null && videoFocus as CartoonAlphabetReward != null )
                    ToAbcTab();
                else if (videoFocus != null && videoFocus as JingleReward != null)
                    ToJinTab();
                else
                {
                    // Restores the tab this user last opened; when nothing is stored, the first
                    // visible tab from GetEnabledTab is used.
                    var tabIndex = PlayerPrefs.GetInt(_userKey, (int)GetEnabledTab());
                    _fanSwitcher.SetFanTabSelected((FanSelectionTypes)tabIndex);
                }
            }
        }

        /// <summary>
        /// Checks tabs in the order Alphabet, Fox, Jingles, Games, Dancing and returns the first
        /// visible one; Alphabet is also the result when all are hidden.
        /// </summary>
        private FanSelectionTypes GetEnabledTab()
        {
            if (_abcTab.activeSelf)
                return FanSelectionTypes.Alphabet;
            if (_foxTab.activeSelf)
                return FanSelectionTypes.Fox;
            if (_jinTab.activeSelf)
                return FanSelectionTypes.Jingles;
            if (_panTab.activeSelf)
                return FanSelectionTypes.Games;
            if (_danTab.activeSelf)
                return FanSelectionTypes.Dancing;

            return FanSelectionTypes.Alphabet;
        }
        
        /// <summary>
        /// Tap callback for video scrolls. A zero star-progress balance is rejected at once with
        /// the no-stars clip and a reject animation. Otherwise input is locked and the purchase
        /// coroutine takes over; that coroutine unlocks input when the wallet is short or the
        /// withdraw fails.
        /// </summary>
        private void PlayVideo(RewardsGalleryTile tile)
        {
            if (_starProgress.Balance == 0)
            {
                _starProgress.PlayNoStarsClip();
                tile.ContainerAnimation.SetTrigger("reject");
                return;
            }
            VideoReward videoData = tile.Data as VideoReward;
            if (videoData != null)
            {
                string url = videoData.VideoURL;
                Debug.Log($"Try Play Video Url: {url}");
            }
            // On success, input stays locked through the star animation and the scene change.
            SetInputLockState(true);
            _currentTile = tile;
            StartCoroutine(PurchaseAndPlayVideo(tile));
        }

        /// <summary>
        /// Same flow as PlayVideo for dance tiles, except that the purchase charges the fixed
        /// DANCING_PRICE.
        /// </summary>
        private void PlayDancing(RewardsGalleryTile tile)
        {
            if (_starProgress.Balance == 0)
            {
                _starProgress.PlayNoStarsClip();
                tile.ContainerAnimation.SetTrigger("reject");
                return;
            }
            DancingAnimalReward danceData = tile.Data as DancingAnimalReward;
            if (danceData != null)
            {
                string url = danceData.Content;
                Debug.Log($"Try Play Dancing : {url}");
            }
            SetInputLockState(true);
            _currentTile = tile;
            StartCoroutine(PurchaseAndPlayDancing(tile));
        }

        private void ToAbcTab()
        {
            _fanSwitcher.SetFanTabSelected(FanSelectionTypes.Alphabet);
            PlayerPrefs.SetInt(_userKey, (int)FanSelectionTypes.Alphabet);
            AnalyticsService.SendEvent("CartoonABCToggle");
        }

        private void ToFoxTab()
        {
            _fanSwitcher.SetFanTabSelected(FanSelectionTypes.Fox);
            PlayerPrefs.SetInt(_userKey, (int)FanSelectionTypes.Fox);
            AnalyticsService.SendEvent("CartoonFoxToggle");
        }

        private void ToPandaTab()
        {
            _fanSwitcher.SetFanTabSelected(FanSelectionTypes.Games);
            PlayerPrefs.SetInt(_userKey, (int) FanSelectionTypes.Games);
            AnalyticsService.SendEvent("PandaGameToggle");
        }
        
        private void ToJinTab()
        {
            _fanSwitcher.SetFanTabSelected(FanSelectionTypes.Jingles);
            PlayerPrefs.SetInt(_userKey, (int)FanSelectionTypes.Jingles);
            AnalyticsService.SendEvent("CartoonJinglesToggle");
        }

        private void ToDanTab()
        {
            _fanSwitcher.SetFanTabSelected(FanSelectionTypes.Dancing);
            PlayerPrefs.SetInt(_userKey, (int) FanSelectionTypes.Dancing);
            AnalyticsService.SendEvent("DancingGameToggle");
        }

        private void AnimateTilePlaying(bool show)
        {
            if(show)
                _currentTile.ContainerAnimation.SetTrigger("tap");
            else
                _currentTile.ContainerAnimation.SetTrigger("empty");
        }

        /// <summary>
        /// Withdraws the video's price and opens the video player scene. This check compares the
        /// wallet against the full price, while PlayVideo only rejected a zero progress balance.
        /// For example, a price of 3 with 2 stars passes PlayVideo but stops here, which sends a
        /// NotEnoughStarsID event and plays the tile's no-stars animation.
        /// </summary>
        private IEnumerator PurchaseAndPlayVideo(RewardsGalleryTile tile)
        {
            VideoReward videoReward = tile.Data as VideoReward;
            if (videoReward == null)
            {
                Debug.LogError("Try play not vidoe reward");
                yield break;
            }

            int price = videoReward.Price;
            Wallet wallet = Wallet.Instance;

            if (wallet.StarsActual < price)
            {
                {
                    string eventID = "NotEnoughStarsID";
                    // The target is reported as fox cartoon only while the fox scroll is active;
                    // every other tab is reported as abc cartoon.
                    var eventData = new Dictionary<string, object>
                        {{"Target", IsInFoxTab() ? "fox cartoon" : "abc cartoon"}, {"TargetId", videoReward.VideoURL}};
                    AnalyticsService.SendEvent(eventID, eventData);
                }

                Debug.LogFormat("Not enough stars to play video.\nUrl: {0} Balance: {1} Cost: {2}", videoReward.VideoURL,
                    wallet.StarsActual, videoReward.Price);
                tile.PlayNoStarsAnimation();
                SetInputLockState(false);
                yield break;
            }

            // The spinner stays up until AppDataProvider reports back; the callback hides it on
            // both outcomes.
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            // The receiver gets the negated price, so a price of 3 is sent as -3.
            List<IReceiver> receivers =
                new List<IReceiver> {new Dramevio.PreSchool.Network.WalletWithdrawReceiver(-price)};
            yield return StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.DefaultLoading, delegate (bool isSuccess)
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                if (isSuccess)
                {
                    // Saves the tab under the same key Init reads, so returning to this scene
                    // reopens it.
                    PlayerPrefs.SetInt(
                        LAST_OPENED_FUN_TAB_KEY + AppSettings.Instance.AuthSettings.UserID,
                        (int)_fanSwitcher.ActiveTab);
                    // Navigation waits for WithdrawStars to finish, so the star-flight animation
                    // plays before the scene changes.
                    CoroutinesManager.Async(WithdrawStars(tile), () =>
                    {
                        string sceneName = "video_player_scene";
                        var context = new VideoPlaybackScene.VideoPlaybackSceneContext
                        {
                            SceneToLoad = VideoPlaybackScene.VideoPlaybackSceneContext.SceneToLoadAfterComplete
                                .FUN_SELECTION_SCENE,
                            VideoReward = videoReward
                        };
                        NavigationService.Navigate(sceneName, context);
                    });
                }
                else
                {
                    SetInputLockState(false);
                }
            }));
        }

        /// <summary>
        /// Dance counterpart of PurchaseAndPlayVideo. It runs the same withdraw, save-tab and
        /// navigate sequence with DANCING_PRICE, and sends no analytics event when stars are short.
        /// </summary>
        private IEnumerator PurchaseAndPlayDancing(RewardsGalleryTile tile)
        {
            DancingAnimalReward danceReward = tile.Data as DancingAnimalReward;
            if (danceReward == null)
            {
                Debug.LogError("Tile not contains DancingAnimalReward");
                yield break;
            }
            
            Wallet wallet = Wallet.Instance;
            if (wallet.StarsActual < DANCING_PRICE)
            {
                Debug.LogFormat("Not enough stars to play dancing.\nBalance: {0} Cost: {1}", wallet.StarsActual, DANCING_PRICE);
                tile.PlayNoStarsAnimation();
                SetInputLockState(false);
                yield break;
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            var receivers =
                new List<IReceiver>
                {
                    new Dramevio.PreSchool.Network.WalletWithdrawReceiver(-DANCING_PRICE)
                };
            yield return StartCoroutine(AppDataProvider.Load(receivers, DataLoadingType.DefaultLoading, delegate(bool isSuccess)
            {
                App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                if (isSuccess)
                {
                    PlayerPrefs.SetInt(
                        LAST_OPENED_FUN_TAB_KEY + AppSettings.Instance.AuthSettings.UserID,
                        (int) _fanSwitcher.ActiveTab);
                    CoroutinesManager.Async(WithdrawStars(tile), () =>
                    {
                        var sceneName = DANCING_SCENE_NAME;
                        var context = new AnimalDanceScene.DanceSceneContext
                        {
                            DanceReward = danceReward,
                            SceneToLoad =
                                AnimalDanceScene.DanceSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE
                        };
                        NavigationService.Navigate(sceneName, context);
                    });
                }
                else
                {
                    SetInputLockState(false);
                }
            }));
        }

        /// <summary>
        /// Animates the star counter for the purchase just paid. The price is the VideoReward
        /// price, or 1 for any other tile, which matches DANCING_PRICE. It plays a sound, then
        /// waits for the star-progress withdraw coroutine.
        /// </summary>
        private IEnumerator WithdrawStars(RewardsGalleryTile tile)
        {
            int price = 1;

            if (tile.Data is VideoReward)
                price = ((VideoReward) tile.Data).Price;

            App.Instance.SoundPlayer.PlaySound("sfx/star_counter_star_flight", false, null);
            yield return _starProgress.CWithdrawStars(price);
        }

        /// <summary>
        /// Toggles touch input and the four scrolls together; the food tab has no scroll to block.
        /// </summary>
        private void SetInputLockState(bool isLocked)
        {
            EasyTouch.instance.enable = !isLocked;
            _foxScroll.BlockInput = isLocked;
            _abcScroll.BlockInput = isLocked;
            _jinScroll.BlockInput = isLocked;
            _danScroll.BlockInput = isLocked;
        }

        /// <summary>
        /// Clears the new flag only when the registry returns a cartoon for the tile's content. In
        /// that case both the registry copy and the tile's data are updated, progress is saved, and
        /// the label is removed.
        /// </summary>
        private void RemoveFromNew(RewardsGalleryTile tile)
        {
            if (tile.Data.IsNew)
            {
                VideoReward nonNewReward = UnlockableRewards.Instance.GetCartoon(tile.Data.Content);

                if (nonNewReward != null)
                {
                    nonNewReward.SetRewardIsNew(false, true);
                    UnlockableRewards.Instance.SaveProgress();

                    tile.Data.SetRewardIsNew(false, true);
                    tile.RemoveNewLabel();
                }
            }
        }

        /// <summary>
        /// Runs each queued non-null action once, then clears the queue. Actions must not add to
        /// _delayedAction while they run, since the foreach would then throw.
        /// </summary>
        protected void Update()
        {
            if (_delayedAction != null && _delayedAction.Count > 0)
            {
                foreach (Action action in _delayedAction)
                {
                    if (action != null)
                    {
                        action();
                    }
                }

                _delayedAction.Clear();
            }
        }

        /// <summary>
        /// Treats the fox scroll being active and enabled as the fox tab being shown.
        /// </summary>
        private bool IsInFoxTab()
        {
            return _foxScroll.isActiveAndEnabled;
        }

        /// <summary>
        /// Stops any colouring already running and clears the text. A new pass starts only for a
        /// model with positive Duration and non-empty text, which also keeps ColorizeSubtitles from
        /// dividing by a zero length.
        /// </summary>
        private void SetSubtitles(SubtitleModel sm)
        {
            CoroutinesManager.StopAsyncGroup("subtitleColor");
            _subtitles.text = string.Empty;
            if(sm != null && sm.Duration > 0 && sm.text.Length > 0)
                CoroutinesManager.Async("subtitleColor", ColorizeSubtitles(sm), null);
        }

        private IEnumerator ColorizeSubtitles(SubtitleModel sm)
        {
            // Spreads the colouring evenly over end minus start; for example, a 2-second line of 4
            // characters colours one more character every 0.5 seconds.
            float stepTime = (sm.end - sm.start) / sm.text.Length;
            int stepCount = 1;

            while (stepCount <= sm.text.Length)
            {
                yield return new WaitForSeconds(stepTime);
                // The first stepCount characters go inside a color tag and the rest stay plain; on
                // the last step the plain part is empty.
                string colorizedPart = "<color=#00FF00>" + sm.text.Substring(0, stepCount) + "</color>";
                string regularPart = sm.text.Substring(stepCount, sm.text.Length - stepCount);
                _subtitles.text = colorizedPart + regularPart;
                stepCount++;
            }
        }
    }
}

/*
 * Runs the fun selection screen. On load it starts the menu music and passes the latest video
 * reward to the rewards gallery, along with flags taken from the navigation parameter. A coroutine
 * then wires the back and panda buttons, shows a loading screen while scene data loads, and
 * reveals the switcher and star counter. Tapping the panda button locks input, checks the star
 * balance and sends a withdraw receiver through AppDataProvider. On success it animates the star
 * withdrawal and navigates to the feeding game, unlocking input just before navigation. Back
 * either stops a playing video or leaves for the map scene.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dramevio.Core;
using Dramevio.Core.Video;
using Dramevio.PreSchool.Network;

namespace Dramevio.PreSchool
{
    public class FanSelectionScene : Scene
    {
        public const string SceneName = "fun_selection_scene";
        [SerializeField]
        private Button               _backButton;
        [SerializeField]
        private RewardsGalleryController _controller;
        [SerializeField]
        private FunSelectionFeedingGameButton _pandaGameButton;
        [SerializeField]
        private Renderer             _pandaThumbRenderer;
        [SerializeField]
        private FanSelectionSwitcher _fanSwitcher;
        [SerializeField]
        private FanSelectionStarProgress _starProgress;

        private const string         _MAP_GAME_SCENE_NAME = "map";
        private const string         _FEEDING_GAME_SCENE_NAME = "feeding_game";
        private const int            PANDA_PRICE = 1;
        private const string         PANDA_THUMB_ATLAS = "FunSelectionScreen/thumbnails";
        private const string         PANDA_THUMB = "thumbnails_31";
        public override void DidLoad(NavigationContext context)
        {
            base.DidLoad(context);

            MusicPlaylistManager.StartPlaylist(MusicPlaylistManager.MainMenuMapFunPlaylist);

            var lastReward = UnlockableRewards.Instance.GetLastUnlock<VideoReward>();
            var hasNewFood = UnlockableRewards.Instance.HasNewFood;
            if(hasNewFood)
            {
                _pandaGameButton.EnableAttention();
            }

            // The three flags test the same string parameter, so at most one of them is true; a
            // non-string parameter leaves all three false.
            bool isSetFeedingGame = (context.Params is string) && (context.Params as string == _FEEDING_GAME_SCENE_NAME);
            bool isSetDanceGame = (context.Params is string) && (context.Params as string == "dancing_game");
            bool isFromReward = (context.Params is string) && (context.Params as string == "open_fun_selection_after_reward");
            // The second argument is true only when there is new food or the feeding game was
            // requested, and the last video reward is not the last unlock of any kind; for
            // example, new food plus a newer non-video unlock gives true.
            _controller.Init(lastReward, (hasNewFood || isSetFeedingGame) && (lastReward != UnlockableRewards.Instance.GetLastUnlock<UnlockableReward>()), isSetDanceGame, isFromReward);
            
            StartCoroutine(Load(context));
        }

        private IEnumerator Load(NavigationContext context)
        {
            _backButton.onClick.AddListener(() =>
            {
                OnBackButton();
            });
            _pandaGameButton.Tappable.OnSubmitAction += PandaButton_OnSubmit;

            // The loading screen covers AppDataProvider.LoadScene; the enter sound, switcher and
            // star counter appear only after it has finished.
            App.Instance.WindowManager.CurrentLoadingScreen.Show(null);
            yield return StartCoroutine(AppDataProvider.LoadScene(this));
            App.Instance.WindowManager.CurrentLoadingScreen.Hide();
            
            App.Instance.SoundPlayer.PlaySound("sfx/fun_selection_enter");

            _fanSwitcher.SetActive(true);
            _starProgress.SetActive(true);
            SetPandaThumbnail();
        }

        private void SetPandaThumbnail()
        {
            var pandaThumbs = Resources.LoadAll<Sprite>(PANDA_THUMB_ATLAS).ToList();
            var pandaThumb = pandaThumbs.Find((Sprite x) => x.name == PANDA_THUMB);
            if (pandaThumb != null)
            {
                _pandaThumbRenderer.material.mainTexture = pandaThumb.texture;
                // Scale and offset crop the atlas texture to the sprite's rectangle: a 128 by 128
                // sprite at x 256, y 0 in a 512 by 512 texture gives scale 0.25, 0.25 and offset
                // 0.5, 0.
                _pandaThumbRenderer.material.mainTextureScale = new Vector2(pandaThumb.textureRect.width / pandaThumb.texture.width, pandaThumb.textureRect.height / pandaThumb.texture.height);
                _pandaThumbRenderer.material.mainTextureOffset = new Vector2(pandaThumb.textureRect.x / pandaThumb.texture.width, pandaThumb.textureRect.y / pandaThumb.texture.height);
            }               
        }

        private void PandaButton_OnSubmit(Tappable target, Gesture gesture)
        {
            // Input stays locked until PurchaseAndPlayFeeding unlocks it on failure, or
            // StartPlayFeeding unlocks it just before navigating.
            SetInputLockState(true);

            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PurchaseAndPlayFeeding());
        }

        private IEnumerator PurchaseAndPlayFeeding()
        {
            var wallet = Wallet.Instance;

            // With a balance below the one-star price, the screen plays the no-stars and reject
            // animations and unlocks input without contacting AppDataProvider.
            if (wallet.StarsActual < PANDA_PRICE)
            {
                Debug.LogFormat("Not enough stars to play with Panda.\nBalance: {0} Cost: {1}", wallet.StarsActual, PANDA_PRICE);
                
                _starProgress.PlayNoStarsClip();
                _pandaGameButton.Reject();

                SetInputLockState(false);
                yield break;
            }

            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            var walletWithdrawReceiver = new WalletWithdrawReceiver(-1);
            var receiverList = new System.Collections.Generic.List<Common.DataManagment.IReceiver>();
            receiverList.Add(walletWithdrawReceiver);
            yield return StartCoroutine(
                AppDataProvider.Load(receiverList,
                Common.DataManagment.DataLoadingType.LoadAll, (bool isSuccess) =>
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();

                    // The spinner hides in both cases; only success goes on to the star animation,
                    // while failure simply returns input to the player.
                    if (isSuccess)
                    {
                        StartCoroutine(StartPlayFeeding());
                    }
                    else
                    {
                        SetInputLockState(false);
                    }
                })
            );
        }

        private IEnumerator StartPlayFeeding()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/star_counter_star_flight");
            // CWithdrawStars waits about one second in total, then two frame ends pass before the
            // button's tap animation is triggered.
            yield return CoroutinesManager.Async(_starProgress.CWithdrawStars(PANDA_PRICE));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _pandaGameButton.Tap();
            yield return new WaitForSeconds(1f);

            _fanSwitcher.SetActive(false);
            _starProgress.SetActive(false);

            yield return new WaitForSeconds(1f);

            // Same effect as SetInputLockState(false); the lock taken on tap is released here so
            // the next scene starts with input enabled.
            EasyTouch.instance.enable = true;
            App.Instance.InputBlocker.IsBlocked = false;

            NavigationService.Navigate(
                _FEEDING_GAME_SCENE_NAME, 
                new FeeadingMiniGameScene.FeedingGameSceneContext()
                { 
                    SceneToLoad = FeeadingMiniGameScene.FeedingGameSceneContext.SceneToLoadAfterComplete.FUN_SELECTION_SCENE
                } 
            );
        }

        private void SetInputLockState(bool isLocked)
        {
            EasyTouch.instance.enable = !isLocked;
            App.Instance.InputBlocker.IsBlocked = isLocked;
        }

        public override bool OnBackButton()
        {
            // While a video plays, back only stops it and returns false, so the scene stays open.
            if (UnitySingleton<VideoPlayer>.Instance.CurrentState == VideoPlayer.State.Playing)
            {
                UnitySingleton<VideoPlayer>.Instance.Stop(true);
                return false;
            }

            // The base class decides whether back is allowed; only then is the analytics event
            // sent and the map opened.
            if (base.OnBackButton())
            {
                AnalyticsService.SendEvent("CartoonSelectorBack");
                StartCoroutine(OpenMapScene());
                return true;
            }
            return false;
        }

        private IEnumerator OpenMapScene()
        {
            // Disabling the current EventSystem stops UI clicks during the one-second wait before
            // the map loads.
            if (EventSystem.current != null)
            {
                EventSystem.current.enabled = false;
            }
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            ShowOverload();
            yield return new WaitForSeconds(1f);
            NavigationService.Navigate(_MAP_GAME_SCENE_NAME);
        }
    }
}

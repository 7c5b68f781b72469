/*
 * Shows a gift reward over the scene. It plays a looping idle sound, locks SwipeCamera input,
 * fades in a tappable overlay and builds a gift box through GiftBoxController. Overlay taps go to
 * the box until the box reports itself opened. The next tap hides the box, hands the gift to
 * FlyToMetaScreen and fades the overlay out. When the flight ends, input is unlocked, the caller's
 * finish callback runs and the box is destroyed, which turns IsCreatedReward false again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.PreSchool.Map;

public class RewardScreenNew : MonoBehaviour
{
    private GiftBoxController _giftBoxController;

    [SerializeField] private FlyToMetaScreen _flyController;

    [SerializeField] private ImageFader _screenFader;

    [SerializeField] private AudioSource _idleSoundAudioSource;

    private Action _onFinish;
    private Action _onSingleRewardReceived;

    private const float FADE_TIME = 0.25f;
    private const float FADE_TO = 0.5f;

    public bool IsCreatedReward
    {
        get
        {
            return _giftBoxController != null;
        }
    }

    public bool IsRewardFlying { get; private set; }

    public const string CARTOON_GIFT_ID = "cartoon";

    /// <summary>
    /// Formatting with 1 to 5 gives the five ids below; any other number gives an id that IsStar
    /// rejects.
    /// </summary>
    public const string TAMPLATE_STAR_GIFT_ID = "{0}_star";

    public const string STAR_1_GIFT_ID = "1_star";
    public const string STAR_2_GIFT_ID = "2_star";
    public const string STAR_3_GIFT_ID = "3_star";
    public const string STAR_4_GIFT_ID = "4_star";
    public const string STAR_5_GIFT_ID = "5_star";

    public static bool IsNotFood(string id)
    {
        return id == CARTOON_GIFT_ID || IsStar(id);
    }

    public static bool IsStar(string id)
    {
        return id == STAR_1_GIFT_ID || id == STAR_2_GIFT_ID || id == STAR_3_GIFT_ID || id == STAR_4_GIFT_ID || id == STAR_5_GIFT_ID;
    }

    public void ShowGiftRewardScreen(string giftID, Action onFinish, Action onSingleRewardReceiveHandler)
    {
        // The clip is loaded once and kept on the source, so later shows reuse it.
        if (_idleSoundAudioSource.clip == null)
        {
            _idleSoundAudioSource.clip = Resources.Load<AudioClip>("Sounds/sfx/reward_idle");
        }

        _idleSoundAudioSource.Play();

        SwipeCamera.Instance.InputLocked = true;

        _onFinish = onFinish;
        _onSingleRewardReceived = onSingleRewardReceiveHandler;

        _screenFader.gameObject.SetActive(true);
        // Removed again by RemoveAllListeners in FaderFadeOut when the screen closes.
        _screenFader.gameObject.GetComponent<Button>().onClick.AddListener(OnTapFade);
        _screenFader.FadeIn(FADE_TIME, FADE_TO);

        _giftBoxController = GiftBoxController.CreateGiftBox(giftID);
    }

    public void OnTapFade()
    {
        // IsOpened is set by an animation event on the box, so taps during the opening animation
        // keep tapping the box instead of closing it.
        if (_giftBoxController.IsOpened == false)
        {
            _giftBoxController.Tap();
        }
        else
        {
            Close();
        }
    }

    private void Close()
    {
        _giftBoxController.Hide();

        MoveGiftToMetaScreen();

        StartCoroutine(FaderFadeOut());
    }

    private void MoveGiftToMetaScreen()
    {
        IsRewardFlying = true;

        _giftBoxController.GiftTransform.parent = null;

        App.Instance.SoundPlayer.PlaySound("sfx/rewardout");
        // No end-of-fly callback is passed. The lambda runs as the finish callback after the
        // flight has already destroyed the gift object.
        _flyController.StartFlying(_giftBoxController, null, () =>
        {
            SwipeCamera.Instance.InputLocked = false;
            IsRewardFlying = false;
            if (_onFinish != null)
            {
                _onFinish.Invoke();
            }

            Destroy(_giftBoxController.gameObject);
            _giftBoxController = null;
        }, _onSingleRewardReceived);
    }

    /// <summary>
    /// Listeners are removed first, so taps during the fade do nothing; the overlay waits 0.3 s,
    /// fades for FADE_TIME and is then deactivated, about 0.55 s in all.
    /// </summary>
    private IEnumerator FaderFadeOut()
    {
        _screenFader.GetComponent<Button>().onClick.RemoveAllListeners();

        if (_idleSoundAudioSource.isPlaying)
        {
            _idleSoundAudioSource.Stop();
        }

        yield return new WaitForSeconds(0.3f);
        _screenFader.FadeOut(FADE_TIME, 0);
        yield return new WaitForSeconds(FADE_TIME);
        _screenFader.gameObject.SetActive(false);
    }
}

using UnityEngine;
using System.Collections;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Map;
using System;
using System.Linq;
using System.Collections.Generic;
using Dramevio.Common.GamepadNavigation;
using UnityEngine.UI;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

public class RewardScreen : MonoBehaviour {
	[SerializeField]
    private FlyToMetaScreen _flyController;

	[SerializeField]
    ImageFader _mapFader;
    [SerializeField]
    MapFunloopButtonController _funLoopButton;
    [SerializeField]
    AudioSource _idleSoundAudioSource;

    Action _onFinish;

    const float FADE_TIME = 0.25f;
    const float FADE_TO = 0.5f;

    public const string CARTOON_GIFT_ID = "cartoon";

	public const string TAMPLATE_STAR_GIFT_ID = "{0}_star";
    public const string STAR_1_GIFT_ID = "1_star";
    public const string STAR_2_GIFT_ID = "2_star";
    public const string STAR_3_GIFT_ID = "3_star";
	public const string STAR_4_GIFT_ID = "4_star";
	public const string STAR_5_GIFT_ID = "5_star";

    [Space]
    [SerializeField] private PadNavigatable _padNavigation;

	public bool IsCreatedReward { get { return _giftBoxController != null; } }
	public bool IsRewardFlying { get; private set; }

	GiftBoxController _giftBoxController;

	public static bool IsNotFood(string id) {
		return id == CARTOON_GIFT_ID || IsStar(id);
	}

	public static bool IsStar(string id) {
		return id == STAR_1_GIFT_ID || id == STAR_2_GIFT_ID || id == STAR_3_GIFT_ID || id == STAR_4_GIFT_ID || id == STAR_5_GIFT_ID;
	}

    public void ShowGiftRewardScreen(string giftID, Action onFinish) {
        
        if (_idleSoundAudioSource.clip == null) {
            _idleSoundAudioSource.clip = Resources.Load<AudioClip>("Sounds/sfx/reward_idle");
        }
        _idleSoundAudioSource.Play();
        SwipeCamera.Instance.InputLocked = true;
        _onFinish = onFinish;
        _mapFader.gameObject.SetActive(true);

        _mapFader.gameObject.GetComponent<Button>().onClick.AddListener(OnTapFade);

        if (AppSettings.Instance.IsAndroidTV && _padNavigation) {
            _padNavigation.IsInteractable = true;
            _padNavigation.Navigate();
        }

        if (App.Instance.MapModel.CompletedTopicsCount() == 1) {
            StartCoroutine(_funLoopButton.EpicShow(() => {
                _mapFader.FadeIn(FADE_TIME, FADE_TO);
				_giftBoxController = GiftBoxController.CreateGiftBox(giftID);
            }));
        } else {
            _mapFader.FadeIn(FADE_TIME, FADE_TO);
			_giftBoxController = GiftBoxController.CreateGiftBox(giftID);
        }
    }

    public void OnTapFade() {
        if (!_giftBoxController.IsOpened) {
            _giftBoxController.Tap();
        } else {
            Close();
        }
    }

    bool CheckIsFirstGift(string id) {
        List<UnlockableReward> rewards = UnlockableRewards.Instance.GetRewardsForTopic(1);
        return rewards.Any(reward => reward.Content == id);
    }

    void Close() {
		_giftBoxController.Hide();
		MoveGiftToMetaScreen();
        StartCoroutine(FaderFadeOut());
    }

    void MoveGiftToMetaScreen() {
        IsRewardFlying = true;
		_giftBoxController.GiftTransform.parent = null;
        App.Instance.SoundPlayer.PlaySound("sfx/rewardout");
        _flyController.StartFlying(_giftBoxController, () => {
            _funLoopButton.Hit();
        }, () => {
            UnlockableRewards.Instance.UnlockRewardsForTopic(App.Instance.MapModel.CompletedTopicsCount());

            _funLoopButton.SetupAttentionSeeker();

            SwipeCamera.Instance.InputLocked = false;
            IsRewardFlying = false;
            if (_onFinish != null) { _onFinish(); }

			Destroy(_giftBoxController.gameObject);
			_giftBoxController = null;
        });
    }

    IEnumerator FaderFadeOut() {
        _mapFader.GetComponent<Button>().onClick.RemoveAllListeners();
        if (_idleSoundAudioSource.isPlaying) {
            _idleSoundAudioSource.Stop();
        }
        yield return new WaitForSeconds(0.3F);
        _mapFader.FadeOut(FADE_TIME, 0f);
        yield return new WaitForSeconds(FADE_TIME);
        _mapFader.gameObject.SetActive(false);
    }
}

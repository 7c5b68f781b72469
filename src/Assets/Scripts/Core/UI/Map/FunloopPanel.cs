/*
 * Drives a slide-out panel with food and video buttons that open the feeding game and the cartoon
 * viewer. Setting IsShown fires the animator trigger and locks camera swiping while the panel is
 * open. It enables each button only when a reward of its kind is unlocked and shows per-button
 * new-item markers. Showing also repositions both containers to fit the canvas width.
 */
using System.Linq; 
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool.Map {
public class FunloopPanel : MonoBehaviour
{
	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private RectTransform _foodContainer;

	[SerializeField]
	private RectTransform _videoContainer;

	[SerializeField]
	private Button _foodButton;

	[SerializeField]
	private Button _videoButton;

	[SerializeField]
	private Canvas _canvas;

	[SerializeField]
	private GameObject _foodAttentionSeeker;

	[SerializeField]
	private GameObject _videoAttentionSeeker;

	private const float _RIGHT_SIDE_OFFSET = 210f;

	private bool _isShown;

	public bool IsShown
	{
		get
		{
			return _isShown;
		}
		set
		{
			// Clearing the general new mark before SetupAttentionSeeker turns the animator's
			// attention pulse off on every show or hide.
			UnlockableRewards.Instance.ShowGeneralNewMark = false;
			SetupAttentionSeeker();
			_animator.SetTrigger(value ? "show" : "hide");
			App.Instance.SoundPlayer.PlaySound(value ? "sfx/star_counter_tap" : "sfx/tablet_slide_in");
			SwipeCamera.Instance.InputLocked = value;
			if (value)
			{
				_videoButton.interactable = UnlockableRewards.Instance.GetUnlockedReward<CartoonAlphabetReward>().Any<CartoonAlphabetReward>();
				_foodButton.interactable = UnlockableRewards.Instance.GetUnlockedReward<FoodReward>().Any<FoodReward>();
				RecalcContainerPositions();
			}
			_foodAttentionSeeker.SetActive(UnlockableRewards.Instance.HasNewFood);
			_videoAttentionSeeker.SetActive(UnlockableRewards.Instance.HasNewCartoonsAlphabet || UnlockableRewards.Instance.HasNewCartoonsFox);
			_isShown = value;
		}
	}

	public void OnEnable()
	{
		SetupAttentionSeeker();
		RecalcContainerPositions();
	}

	public void SetupAttentionSeeker(bool force = false)
	{
		// force turns the pulse on even when nothing is new.
		bool status = (UnlockableRewards.Instance.HasNew && UnlockableRewards.Instance.ShowGeneralNewMark) || force;
		_animator.SetBool("attention_seeker", status);
	}

	private void RecalcContainerPositions()
	{
		RectTransform rect = _canvas.transform as RectTransform;
		if (rect == null)
		{
			return;
		}

		float margin;
		// Splits the width left after both containers and the right offset into three equal gaps.
		// For example, canvas 1200, container 300 and offset 210 give margin (1200-600-210)/3 =
		// 130, food x = (-300-130-210)/2 = -320 and video x = (300+130-210)/2 = 110.
		margin = (rect.rect.width - _foodContainer.rect.width * 2f - _RIGHT_SIDE_OFFSET) / 3f;

		_foodContainer.anchoredPosition = new Vector2((-_foodContainer.rect.width - margin - _RIGHT_SIDE_OFFSET) / 2f, _foodContainer.anchoredPosition.y);
		_videoContainer.anchoredPosition = new Vector2((_videoContainer.rect.width + margin - _RIGHT_SIDE_OFFSET) / 2f, _videoContainer.anchoredPosition.y);
	}

	public void GoToFood()
	{
		AnalyticsService.SendEvent("PandaIcon");
		App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
		Core.NavigationService.Navigate("feeding_game");
	}

	public void GoToVideo()
	{
		AnalyticsService.SendEvent("CartoonIcon");
		App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
		Core.NavigationService.Navigate("cartoon_viewer");
	}
}
}

/*
 * Shows a modal message window with one or two localized buttons, built through static helpers
 * that ask the window manager for the dialog window and then configure it. SetBaseSettings fills
 * in the title, message and icon and sizes the background from the message's preferred height. The
 * caller then sets the color, the button layout and the callbacks. Clicks arrive through
 * LeftButtonAction and RightButtonAction, which play a tap sound and run the stored callback
 * unless an animation is playing. The single-button layout uses the left callback.
 */
using System; 
using Dramevio.Common.Localization; 
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool.UI {
public class Dialog: AnimatedWindow
{
	public enum WindowStyle
	{
		Red,
		Blue,
	}

	public enum ButtonType
	{
		Ok, 
		Cancel, 
		Retry, 
		Confirm, 
		Login, 
		Register, 
		Exit,
	}

	public enum WindowIcon
	{
		SquareCloud, 
		RoundCloud
	}

	[SerializeField]
	protected Text _message;

	[SerializeField]
	protected Text _title;

	[SerializeField]
	private GameObject _oneButtonContainer;

	[SerializeField]
	private GameObject _twoButtonContainer;

	[SerializeField]
	private Button _oneButton;

	[SerializeField]
	private LocalizedText _twoButtonLeftText;

	[SerializeField]
	private LocalizedText _twoButtonRightText;

	[SerializeField]
	private Image _twoButtonLeftImage;

	[SerializeField]
	private Image _twoButtonRightImage;

	[SerializeField]
	private Image _background;

	[SerializeField]
	private Image _windowIcon;

	/// <summary>
	/// Callback for the single button or the left of two buttons. Each show replaces it, and a null
	/// value makes the click do nothing.
	/// </summary>
	private Action _leftButtonAction;

	/// <summary>
	/// Set only by the two-button path.
	/// </summary>
	private Action _rightButtonAction;

	[SerializeField]
	[Header("Sprites")]
	private Sprite _redBack;

	[SerializeField]
	private Sprite _blueBack;

	[SerializeField]
	private Sprite _greenButtonBack;

	[SerializeField]
	private Sprite _redButtonBack;

	[SerializeField]
	private Sprite _squareCloud;

	[SerializeField]
	private Sprite _roundCloud;

	private const string OK_LOCALIZATION_KEY = "ok";

	private const string CANCEL_LOCALIZATION_KEY = "cancel";

	private const string RETRY_LOCALIZATION_KEY = "retry";

	private const string CONFIRM_LOCALIZATION_KEY = "confirm";

	private const string EXIT_LOCALIZATION_KEY = "exit";

	private const string LOGIN_LOCALIZATION_KEY = "mainmenu_wnd_login_button";

	private const string REGISTER_LOCALIZATION_KEY = "mainmenu_wnd_register_button";

	/// <summary>
	/// Height of one rendered message line. The message's preferred height divided by this gives an
	/// approximate line count, which picks the background height.
	/// </summary>
	private const float TEXT_LINE_HEIGHT = 54.91252f;

	private const float TWO_LINE_KOEF = 2.2f;

	private const float THREE_LINE_KOEF = 3.4f;

	private const float SMALL_HEIGHT = 570f;

	private const float MEDIUM_HEIGHT = 600f;

	private const float BIG_HEIGHT = 730f;

	public static void ShowMessageDialog(string message, WindowStyle windowColor, ButtonType buttonType, Action onClick)
	{
		// Uses the localized "message" string as the title.
		ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "message"), message, windowColor, buttonType, onClick);
	}

	public static void ShowMessageDialog(string title, string message, WindowStyle windowColor, ButtonType buttonType, Action onClick)
	{
		// Defaults the icon to the square cloud.
		ShowMessageDialog(title, message, windowColor, WindowIcon.SquareCloud, buttonType, onClick);
	}

	public static void ShowMessageDialog(string title, string message, WindowStyle windowColor, WindowIcon icon, ButtonType buttonType, Action onClick)
	{
		Debug.Log("show message dialog");
		Dialog dialog = SetBaseSettings(title, message, icon);
		dialog.SetWindowStyle(windowColor);
		dialog.SetButton(buttonType);
		dialog._leftButtonAction = onClick;
	}

	public static void ShowTwoButtonDialog(string title, string message, ButtonType leftButtonType, ButtonType rightButtonType, Action onLeftButtonClick, Action onRightButtonClick)
	{
		// Two-button dialogs default to the blue style and the square cloud icon.
		ShowTwoButtonDialog(title, message, WindowStyle.Blue, WindowIcon.SquareCloud, leftButtonType, rightButtonType, onLeftButtonClick, onRightButtonClick);
	}

	public static void ShowTwoButtonDialog(string title, string message, WindowStyle windowColor, WindowIcon icon, ButtonType leftButtonType, ButtonType rightButtonType, Action onLeftButtonClick, Action onRightButtonClick)
	{
		Dialog dialog = SetBaseSettings(title, message, icon);
		dialog.SetWindowStyle(windowColor);
		dialog.SetButton(leftButtonType, rightButtonType);
		dialog._leftButtonAction = onLeftButtonClick;
		dialog._rightButtonAction = onRightButtonClick;
	}

	private static Dialog SetBaseSettings(string title, string message, WindowIcon icon)
	{
		// The window comes from the window manager, and every setting after this is written onto
		// that instance.
		Dialog dialog = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowDialog) as Dialog;
		// Turns the two-character sequence backslash-n into a CRLF line break so escaped newlines
		// wrap. This has to happen before SetWindowHeight measures the text.
		dialog._message.text = message.Replace("\\n", "\r\n");
		dialog._title.text = title;
		dialog._windowIcon.sprite = dialog.GetWindowIcon(icon);
		// Runs after the message is set, because it measures the new text.
		dialog.SetWindowHeight();
		return dialog;
	}

	private void SetWindowStyle(WindowStyle style)
	{
		switch (style)
		{
			case WindowStyle.Red:
				_background.sprite = _redBack;
				return;
			case WindowStyle.Blue:
				_background.sprite = _blueBack;
				return;
			default:
				throw new ArgumentOutOfRangeException("style", style, null);
		}
	}

	private void SetButton(ButtonType buttonType)
	{
		_oneButtonContainer.SetActive(true);
		_twoButtonContainer.SetActive(false);
		// Sets the caption key in the talkingPetsUI table on the LocalizedText found among the
		// button's children.
		_oneButton.GetComponentInChildren<LocalizedText>().SetLocalizationId("talkingPetsUI",GetButtonCaption(buttonType));
		_oneButton.image.sprite = GetButtonBackground(buttonType);
	}

	private void SetButton(ButtonType leftButtonType, ButtonType rightButtonType)
	{
		_oneButtonContainer.SetActive(false);
		_twoButtonContainer.SetActive(true);
		_twoButtonLeftText.SetLocalizationId("talkingPetsUI", GetButtonCaption(leftButtonType));
		_twoButtonRightText.SetLocalizationId("talkingPetsUI", GetButtonCaption(rightButtonType));
		_twoButtonLeftImage.sprite = GetButtonBackground(leftButtonType);
		_twoButtonRightImage.sprite = GetButtonBackground(rightButtonType);
	}

	/// <summary>
	/// Cancel and Exit get the red button background; every other type gets green.
	/// </summary>
	private Sprite GetButtonBackground(ButtonType buttonType)
	{
		switch (buttonType)
		{
			case ButtonType.Ok:
				return _greenButtonBack;
			case ButtonType.Cancel:
				return _redButtonBack;
			case ButtonType.Retry:
				return _greenButtonBack;
			case ButtonType.Confirm:
				return _greenButtonBack;
			case ButtonType.Exit:
				return _redButtonBack;
			case ButtonType.Login:
			case ButtonType.Register:
				return _greenButtonBack;
			default:
				throw new ArgumentOutOfRangeException("buttonType", buttonType, null);
		}
	}

	private Sprite GetWindowIcon(WindowIcon icon)
	{
		switch (icon)
		{
			case WindowIcon.SquareCloud:
				return _squareCloud;
			case WindowIcon.RoundCloud:
				return _roundCloud;
			default:
				throw new ArgumentOutOfRangeException("icon", icon, null);
		}
	}

	/// <summary>
	/// Returns a localization key, not displayed text. The login and register keys reuse main-menu
	/// entries.
	/// </summary>
	private string GetButtonCaption(ButtonType buttonType)
	{
		switch (buttonType)
		{
			case ButtonType.Ok:
				return OK_LOCALIZATION_KEY;
			case ButtonType.Cancel:
				return CANCEL_LOCALIZATION_KEY;
			case ButtonType.Retry:
				return RETRY_LOCALIZATION_KEY;
			case ButtonType.Confirm:
				return CONFIRM_LOCALIZATION_KEY;
			case ButtonType.Exit:
				return EXIT_LOCALIZATION_KEY;
			case ButtonType.Login:
				return LOGIN_LOCALIZATION_KEY;
			case ButtonType.Register:
				return REGISTER_LOCALIZATION_KEY;
			default:
				throw new ArgumentOutOfRangeException("buttonType", buttonType, null);
		}
	}

	public void LeftButtonAction()
	{
		// Clicks are dropped while _animationPlaying is set, so a tap during an open or close
		// animation runs nothing.
		if (_leftButtonAction != null && !_animationPlaying)
		{
			App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
			_leftButtonAction();
		}
	}

	public void RightButtonAction()
	{
		if (_rightButtonAction != null && !_animationPlaying)
		{
			App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
			_rightButtonAction();
		}
	}

	/// <summary>
	/// Example: a preferred height of 150 gives 150 / 54.91 ≈ 2.73, which is above 2.2 but not
	/// above 3.4, so the background becomes 600 high. Below 2.2 lines it is 570, and above 3.4 it
	/// is 730. Only the height changes; the width is kept.
	/// </summary>
	private void SetWindowHeight()
	{
		float preferredHeight = _message.preferredHeight;
		float koef = preferredHeight / TEXT_LINE_HEIGHT;
		if (koef > THREE_LINE_KOEF)
		{
			_background.rectTransform.sizeDelta = new Vector2(_background.rectTransform.sizeDelta.x, BIG_HEIGHT);
		}
		else if (koef > TWO_LINE_KOEF)
		{
			_background.rectTransform.sizeDelta = new Vector2(_background.rectTransform.sizeDelta.x, MEDIUM_HEIGHT);
		}
		else
		{
			_background.rectTransform.sizeDelta = new Vector2(_background.rectTransform.sizeDelta.x, SMALL_HEIGHT);
		}
	}
}
}

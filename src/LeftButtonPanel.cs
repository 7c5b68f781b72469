/*
 * Runs a slide-out side panel with back and restart buttons through Animator triggers. The
 * IsOpened and IsShowed setters animate and play slide sounds only while the state is DEFAULT, but
 * always record the flag. Update closes an open panel when a new touch begins outside any UI
 * element. The back and restart handlers close the panel before raising their callbacks.
 * ChangeState switches which button group is active, between the default group, the lone back
 * button and neither.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LeftButtonPanel : MonoBehaviour
{
    public Action OnButtonBack;
    public Action OnButtonRestart;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Button _restartButton;
    [SerializeField]
    private Transform _defaultParent;
    [SerializeField]
    private Transform _backButtonParent;

    private bool _isOpened = false;
    private bool _isShowed = false;

    private const string _OPEN_PANEL_TRIGGER = "open";
    private const string _CLOSE_PANEL_TRIGGER = "close";
    private const string _HIDE_PANEL_TRIGGER = "hide";
    private const string _SHOW_PANEL_TRIGGER = "show";

    public enum State
    {
        DEFAULT,
        ONLY_BACK,
        NONE
    }

    /// <summary>
    /// Left at its default value, which is DEFAULT, the first enum member.
    /// </summary>
    private State _state;

    /// <summary>
    /// True when any touch in its Began phase is not over a UI element. It is false when there is
    /// no touch or no current EventSystem.
    /// </summary>
    private bool IsTouchNotInUi
    {
        get
        {
            if (Input.touchCount > 0 && EventSystem.current)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began 
                        && !EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public bool IsOpened
    {
        get
        {
            return _isOpened;
        }
        set
        {
            // In ONLY_BACK or NONE the flag is stored with no animation or sound.
            switch (_state)
            {
                case State.DEFAULT:
                    SetOpenedDefault(value);
                    break;
            }

            _isOpened = value;
        }
    }

    public bool IsShowed
    {
        get
        {
            return _isShowed;
        }
        set
        {
            switch (_state)
            {
                case State.DEFAULT:
                    if (value)
                        ShowDefault();
                    else
                        HideDefault();
                    break;
            }

            _isShowed = value;
        }
    }

    void Start()
    {
        // This runs before the explicit assignment below, but _state already defaults to DEFAULT,
        // so ShowDefault still fires.
        IsShowed = true;
        _state = State.DEFAULT;
    }

    void Update()
    {
        // Taps on UI, including the toggle button, are ignored here, so opening and closing by
        // button is handled only by ButtonOpenClosePanel.
        if (IsTouchNotInUi && _isOpened)
        {
            IsOpened = false;
        }
    }

    public void ButtonOpenClosePanel()
    {
        IsOpened = !_isOpened;
    }

    public void ButonBack()
    {
        IsOpened = false;
        if (OnButtonBack != null)
            OnButtonBack();
    }

    public void ButtonRestart()
    {
        IsOpened = false;   
        if (OnButtonRestart != null)
            OnButtonRestart();
    }

    /// <summary>
    /// Closes without a sound and regardless of state. It does nothing when the panel is already
    /// closed.
    /// </summary>
    public void SilentClosePanel()
    {
        if (_isOpened)
        {
            // Clearing both triggers first stops a pending open trigger from firing after the
            // close. SetOpenedDefault does the same.
            _animator.ResetTrigger(_OPEN_PANEL_TRIGGER);
            _animator.ResetTrigger(_CLOSE_PANEL_TRIGGER);

            _animator.SetTrigger(_CLOSE_PANEL_TRIGGER);
            _isOpened = false;
        }
    }

    public void ChangeState(State state)
    {
        Debug.Log("Changing state to " + state.ToString());

        // The log line runs even when the state is unchanged.
        if(_state == state) return;

        switch (state)
        {
            case State.DEFAULT:
                // Neither _isOpened nor _isShowed is touched, so switching state does not close or
                // hide the panel animation.
                _backButtonParent.gameObject.SetActive(false);
                _defaultParent.gameObject.SetActive(true);
                break;
            case State.ONLY_BACK:
                _backButtonParent.gameObject.SetActive(true);
                _defaultParent.gameObject.SetActive(false);
                break;
            case State.NONE:
                _backButtonParent.gameObject.SetActive(false);
                _defaultParent.gameObject.SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException("state", state, null);
        }

        _state = state;
    }

    private void ShowDefault()
    {
        // Both buttons are null-checked and may be left unassigned.
        if(_backButton !=null)
            _backButton.enabled = true;
        if(_restartButton != null)
            _restartButton.enabled = true;

        _animator.SetTrigger(_SHOW_PANEL_TRIGGER);
    }

    private void HideDefault()
    {
        if (_backButton != null)
            _backButton.enabled = false;
        if (_restartButton != null)
            _restartButton.enabled = false;

        _animator.SetTrigger(_HIDE_PANEL_TRIGGER);
    }

    private void SetOpenedDefault(bool value)
    {
        _animator.ResetTrigger(_OPEN_PANEL_TRIGGER);
        _animator.ResetTrigger(_CLOSE_PANEL_TRIGGER);

        _animator.SetTrigger(!value ? _CLOSE_PANEL_TRIGGER : _OPEN_PANEL_TRIGGER);

        UnitySingleton<App>.Instance.SoundPlayer.PlaySound(!value ? "sfx/left_button_panel_slide_out" : "sfx/left_button_panel_slide_in", false, null);
    }
}

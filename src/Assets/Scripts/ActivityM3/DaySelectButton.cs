/*
 * Makes day buttons act as a radio group. Tapping an inactive button activates it, plays a sound
 * and deactivates every active button in its peer list, and the animator mirrors each active
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DaySelectButton : MonoBehaviour {

    [SerializeField] private Button _uiButton;
    [SerializeField] private DaySelectButton[] _otherButtons;
    [SerializeField] private Animator _buttonAnimator;

    private bool _active;

    public bool Active
    {
        get
        {
            return _active;
        }
    }

	void Awake ()
	{
	    _uiButton.onClick.AddListener(SelectDay);
	}

    /// <summary>
    /// Sets the starting state without sound and without touching the peers; the init trigger lets
    /// the animator apply the available and active flags.
    /// </summary>
    public void Init(bool active, bool available)
    {
        _active = active;
        _buttonAnimator.SetBool("available", available);
        _buttonAnimator.SetBool("active", active);
        _buttonAnimator.SetTrigger("init");
        _uiButton.onClick.AddListener(SelectDay);
    }

    private void SelectDay()
    {
        // Tapping the day that is already active does nothing.
        if (!_active)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/map_cloud_show");
            SetActive(true);
            foreach (var button in _otherButtons)
            {
                if (button._active)
                {
                    button.SetActive(false);
                }
            }
        }
    }

    private void SetActive(bool active)
    {
        _active = active;
        _buttonAnimator.SetBool("active", active);
    }

    private void OnDestroy()
    {
        _uiButton.onClick.RemoveAllListeners();
    }
}

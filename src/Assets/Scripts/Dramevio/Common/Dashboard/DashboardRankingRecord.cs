/*
 * A single leaderboard row whose properties read and write its UI Text and Slider directly.
 * ChangeState shows either the points column or the time column. SetDarkBack and SetNormalBack
 * switch both backgrounds between the highlight colour and the normal colour. IsCurrentUserRecord
 * marks the highlighted row so the pool knows to restore its normal colours when the row comes
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardRankingRecord : MonoBehaviour
{
    [SerializeField] private Image _back;
    [SerializeField] private Image _numberBack;
    [SerializeField] private Text _number;
    [SerializeField] private Text _userName;
    [SerializeField] private Text _points;
    [SerializeField] private Text _duration;
    [SerializeField] private Slider _userProgress;

    [SerializeField] private GameObject _containerPoints;
    [SerializeField] private GameObject _containerTime;

    [SerializeField] private Color _blueBackground;
    [SerializeField] private Color _normalBackground;

    /// <summary>
    /// Set by the ranking tab for the current user's row; the pool checks it when the row is
    /// returned.
    /// </summary>
    private bool _isCurrentUserRecord;

    /// <summary>
    /// Longest user name shown, in characters.
    /// </summary>
    private const int NAE_MAX_LENGTH = 20;

    public bool IsCurrentUserRecord
    {
        get { return _isCurrentUserRecord; }
        set { _isCurrentUserRecord = value; }
    }

    public string Number
    {
        get
        {
            return this._number.text;
        }
        set
        {
            this._number.text = value;
        }
    }

    public string UserName
    {
        get
        {
            return this._userName.text;
        }
        set
        {
            // Names of 20 characters or more are cut to their first 20, e.g. a 25-character name
            // loses its last 5.
            this._userName.text = value.Length >= NAE_MAX_LENGTH ? value.Substring(0, NAE_MAX_LENGTH) : value;
        }
    }

    public float UserProgress
    {
        get
        {
            return this._userProgress.value;
        }
        set
        {
            // Unity's Slider clamps the value to its own min and max, so the ratio from the
            // ranking tab is shown within that range.
            this._userProgress.value = value;
        }
    }

    public string Points
    {
        get
        {
            return this._points.text;
        }
        set
        {
            this._points.text = value;
        }
    }

    public string Duration
    {
        get
        {
            return this._duration.text;
        }
        set
        {
            this._duration.text = value;
        }
    }

    public void ChangeState(bool isPoints)
    {
        // Exactly one of the two containers is visible, matching the ranking mode.
        _containerPoints.SetActive(isPoints);
        _containerTime.SetActive(!isPoints);
    }

    public void SetDarkBack()
    {
        // Highlights the row by giving both backgrounds the blue colour; SetNormalBack restores
        // both.
        _back.color = _blueBackground;
        _numberBack.color = _blueBackground;
    }

    public void SetNormalBack()
    {
        _back.color = _normalBackground;
        _numberBack.color = _normalBackground;
    }

}

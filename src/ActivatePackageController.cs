/*
 * Drives a package tile and its selection toggle. Init stores the package id and purchase-day
 * count, hides the days-left badge unless the map model reports the package as owned with
 * non-negative days left, and localizes the name. Each press flips between Selected and
 * Unselected, re-querying the map model to rebuild colours, the days-left text and the "+N"
 * suffix, then raises OnSelectionChanged. A second class, CheckButton, shows a green or red
 * background sprite or hides it.
 */
using System;
using Dramevio.Common.Localization;
using UnityEngine;
using UnityEngine.UI;

public class ActivatePackageController : MonoBehaviour
{
    public enum State
    {
        NotInitialized,
        Locked,
        Selected,
        Unselected
    }

    [SerializeField]
    private Image _lockIcon;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Text _daysLeftText;
    [SerializeField]
    private Image _daysLeftBackground;
    [SerializeField]
    private Image _daysLeftImage;
    [SerializeField]
    private Text _addDaysText;
    [SerializeField]
    private int _purchaseDaysCount;
    [SerializeField]
    private LayoutElement _daysLeftLayoutElement;
    [SerializeField]
    private Color _selectedColor;
    [SerializeField]
    private Color _unselectedColor;

    [SerializeField]
    private string _packageID = string.Empty;

    public Action OnSelectionChanged;

    /// <summary>
    /// Starts as Unselected, so the first press selects the tile; NotInitialized is never assigned
    /// by this class.
    /// </summary>
    private State _state = State.Unselected;

    public string PackageID
    {
        get { return _packageID; }
    }

    public State GetState()
    {
        return _state;
    }

    /// <summary>
    /// Only an Unselected tile is affected, so a Selected tile keeps its button enabled and can
    /// still be deselected.
    /// </summary>
    public void EnableSelection(bool value)
    {
        if (_state == State.Unselected)
            _button.enabled = value;
    }

    /// <summary>
    /// A locked tile has its button disabled; if OnButtonPress is still invoked while Locked, it
    /// throws before raising OnSelectionChanged.
    /// </summary>
    public void SetLockedState()
    {
        _state = State.Locked;

        _lockIcon.gameObject.SetActive(true);
        _text.color = Color.white;
        _background.color = _unselectedColor;
        _button.enabled = false;

        _daysLeftBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restyles the tile as owned without changing _state, so the next press still follows whatever
    /// state was set before.
    /// </summary>
    public void SetPurchased()
    {
        _lockIcon.gameObject.SetActive(false);
        _text.color = Color.white;
        _background.color = new Color32(64,162,202,255);
        _button.enabled = true;

        var daysText = LocalizationManager.GetString("talkingPetsUI", "days");
        _daysLeftText.text = string.Format("{0} {1}", UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft, daysText);
    }

    public void SetSelectedState()
    {
        _state = State.Selected;

        _lockIcon.gameObject.SetActive(false);
        _background.color = _selectedColor;
        _button.enabled = true;

        // Purchased means owned with DaysLeft at zero or more; an owned package with DaysLeft of
        // -1 takes the else branch.
        bool _isPurchased = UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).Owned && !(UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft < 0);

        var daysText = LocalizationManager.GetString("talkingPetsUI", "days");
        if (_isPurchased)
        {
            int left = UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft;
            // The format has one placeholder, so only the number is shown and the extra argument
            // is ignored. With DaysLeft 5 and _purchaseDaysCount 30 the tile reads "5" and " + 30
            // " plus the localized unit.
            _daysLeftText.text = string.Format("{0}", left , daysText);
            _addDaysText.text = string.Format(" + {0} {1}", _purchaseDaysCount, daysText);
            // Re-enabled in SetUnselectedState, so the layout element is only off while the tile
            // is selected and owned.
            _daysLeftLayoutElement.enabled = false;
        }
        else
        {
            _addDaysText.text = string.Format("+ {0} {1}", _purchaseDaysCount, daysText);
        }

    }

    public void DisableSelection()
    {
        _button.enabled = false;
    }

    public void SetUnselectedState()
    {
        _state = State.Unselected;

        _lockIcon.gameObject.SetActive(false);
        _background.color = _unselectedColor;
        _button.enabled = true;

        bool _isPurchased = UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).Owned && !(UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft < 0);
        if (_isPurchased)
        {
            var daysText = LocalizationManager.GetString("talkingPetsUI", "days");
            _daysLeftText.text = string.Format("{0} {1}", UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft, daysText);
        }

        // The suffix ends up empty, which removes the "+N" text added on selection.
        _addDaysText.text = " ";
        _addDaysText.text = String.Empty;
        _daysLeftLayoutElement.enabled = true;
    }

    /// <summary>
    /// The package must be present in the map model. The badge is only ever hidden here, never
    /// re-shown, so calling Init again after a purchase leaves it hidden.
    /// </summary>
    public void Init(int purchaseForDays, string packageId, string packageName)
    {
        _packageID = packageId;
        _purchaseDaysCount = purchaseForDays;

        bool _isPurchased = UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).Owned && !(UnitySingleton<App>.Instance.MapModel.GetPackage(_packageID).DaysLeft < 0);
        if (!_isPurchased)
        {
            _daysLeftImage.gameObject.SetActive(false);
            _daysLeftBackground.enabled = false;
            _daysLeftText.gameObject.SetActive(false);
        }

        _packageID = packageId;
        // The name is looked up in the "navigation" localization table rather than shown as given.
        _text.text = UnitySingleton<LocalizationManager>.Instance.GetLocalizedString("navigation", packageName);
    }

    /// <summary>
    /// Any state other than Selected or Unselected throws, so OnSelectionChanged fires only after a
    /// successful toggle.
    /// </summary>
    public void OnButtonPress()
    {
        switch (_state)
        {
            case State.Selected:
                SetUnselectedState();
                break;
            case State.Unselected:
                SetSelectedState();
                break;
            default:
                throw new ArgumentException();
        }

        if (OnSelectionChanged!=null)
            OnSelectionChanged();
    }
}

namespace Dramevio.PreSchool.UI
{
    public class CheckButton :MonoBehaviour
    {
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Sprite _greenBack;
        [SerializeField]
        private Sprite _redBack;
        /// <summary>
        /// Read through GetButtonNumber; this class does not otherwise use it.
        /// </summary>
        [SerializeField]
        private byte _number = 1;

        public byte GetButtonNumber
        {
            get { return _number; }
        }

        public void SetRightState()
        {
            _background.gameObject.SetActive(true);
            _background.sprite = _greenBack;
        }

        public void SetWrongState()
        {
            _background.gameObject.SetActive(true);
            _background.sprite = _redBack;
        }

        public void SetEmptySate()
        {
            _background.gameObject.SetActive(false);
        }
    }
}

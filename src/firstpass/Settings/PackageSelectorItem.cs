/*
 * One row in the package list. Setting CurrentPackage shows the localized package name from the
 * map model. Setting Selected switches the check mark, background sprite, background color and
 * text color together. A tap through ButtonSelect asks the owning PackageSelector to select this
 * row's package alone, which deselects all the others.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using UnityEngine;
using UnityEngine.UI;

public class PackageSelectorItem : MonoBehaviour
{
    #region Resources

    [Header("Game Objects")]
    [SerializeField]
    private PackageSelector _window;
    [SerializeField]
    private Text _packageName;
    [SerializeField]
    private Image _background;

    [Header("Resources")]
    [SerializeField]
    private GameObject _toggleMark;
    [SerializeField]
    private Sprite _selectedBack;
    [SerializeField]
    private Sprite _unselectedBack;
    [SerializeField]
    private Color _textSelectedColor = Color.blue;
    [SerializeField]
    private Color _textUnselectedColor = Color.white;
    [SerializeField]
    private Color _selectedColor = Color.white;
    [SerializeField]
    private Color _unselectedColor = Color.blue;


    #endregion

    #region Fields

    private string _currentPackage;

    bool _selected;

    #endregion

    #region Props

    public string CurrentPackage
    {
        get
        {
            return _currentPackage;
        }
        set
        {
            // The name is looked up before the id is stored, so value must be an id that
            // GetPackage can resolve.
            _packageName.text = LocalizationManager.GetString(App.Instance.MapModel.GetPackage(value).Name);
            _currentPackage = value;
        }
    }

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _toggleMark.SetActive(value);
            _background.sprite = value ? _selectedBack : _unselectedBack;
            _background.color = value ? _selectedColor : _unselectedColor;
            _packageName.color = value ? _textSelectedColor : _textUnselectedColor;
            _selected = value;
        }
    }

    #endregion

    #region Public methods

    public void ButtonSelect()
    {
        // Acts when the row is unselected, or when "all" mode is on so that the tap narrows the
        // selection to this package. Tapping the only selected row in single mode does nothing, so
        // the selection can't become empty that way.
        if (!Selected || (Selected && _window.CurrentSelectedPackage == "all"))
        {
            _window.CurrentSelectedPackage = _currentPackage;
        }
    }
    
    #endregion
}

/*
 * Window listing the user's visible packages as selectable rows, plus an "all" toggle. Init
 * creates one PackageSelectorItem per package and sets the initial selection through
 * CurrentSelectedPackage, whose setter syncs the toggle and every row's highlight and keeps the
 * previous choice. ToggleAll updates the toggle visuals and either selects "all" or restores a
 * single package. The OK button only hides the window; the selection reaches the caller through
 * Hide, which invokes the stored callback.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class PackageSelector : AnimatedWindow
{
    #region Resources
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Toggle _allToggle;
    [SerializeField]
    private GameObject _allButtonBack;
    [SerializeField]
    private GameObject _singleButtonBack;
    [SerializeField]
    private Text _allButtonText;
    [SerializeField]
    private Text _singleButtonText;
    [SerializeField]
    private PackageSelectorItem _itemPrefab;
    [SerializeField]
    private Transform _itemsContainer;
    [SerializeField]
    private Color _onColor = Color.white;
    [SerializeField]
    private Color _offColor = Color.white;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private RectTransform _packagesContainer;

    /// <summary>
    /// Height of one row, used to size the list: 5 rows give a container height of 535.
    /// </summary>
    const float VERTICAL_OFFSET = 107f;

    #endregion

    string _currentSelectedPackage;
    private List<PackageSelectorItem> _packages = new List<PackageSelectorItem>();
    /// <summary>
    /// Last package chosen before the current one, so that turning "all" off can return to it.
    /// </summary>
    string _prevSelectedPackage = string.Empty;

    /// <summary>
    /// Callback for for return selected package to parent controller
    /// </summary>
    private Action<string> _onFinishSelection;

    protected override void Start()
    {
        base.Start();

        if (_okButton != null)
        {
            _okButton.onClick.AddListener(() => {
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                App.Instance.WindowManager.HideWindow();
            });
        }
    }

    public string CurrentSelectedPackage
    {
        get { return _currentSelectedPackage; }
        set
        {
            // The tap sound plays unless a single package is chosen while the toggle is still on,
            // so that case is silent.
            if (value == "all" || !_allToggle.isOn)
            {
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            }

            if (value == "all")
            {
                _allToggle.isOn = true;

                foreach (var package in _packages)
                    package.Selected = true;
            }
            else
            {
                _allToggle.isOn = false;

                foreach (var package in _packages)
                {
                    // Only rows whose id equals value end up selected; if no row matches, every
                    // row is deselected.
                    if (package.CurrentPackage != value)
                        package.Selected = false;
                    else
                        package.Selected = true;
                }
            }

            //save current package selection as previous selection for switch tumblers.
            if (!string.IsNullOrEmpty(_currentSelectedPackage))
                _prevSelectedPackage = _currentSelectedPackage;


            _currentSelectedPackage = value;
        }
    }

    public void Init(string selectedPackage, Action<string> onFinish)
    {
        _onFinishSelection = onFinish;

        var packCount = App.Instance.MapModel.GetPackagesCount;

        // Scrolling is switched off while the container is resized and reset, and
        // SetNormalPosition turns it back on.
        _scrollRect.inertia = false;
        _scrollRect.enabled = false;


        var userPackages = App.Instance.MapModel.PackagesList;
        for (int i = 0; i < packCount; i++)
        {
            var currPackId = App.Instance.MapModel.GetPackage(i).Id;
            if (!App.Instance.MapModel.PackageVisible(currPackId))
                continue;


            // Only packages the user owns are added, and ids already in _packages are skipped, so
            // calling Init again does not create duplicate rows.
            if (userPackages.Contains(currPackId) && _packages.All(x => x.CurrentPackage != currPackId))
            {
                var newItem = Instantiate(_itemPrefab);
                // The name uses the 1-based index in the model, so hidden or skipped packages
                // leave gaps in the numbering.
                newItem.name = "package_" + (i + 1);
                newItem.transform.SetParent(_itemsContainer, false);
                newItem.gameObject.SetActive(true);

                newItem.CurrentPackage = currPackId;

                _packages.Add(newItem);
            }
        }

        StartCoroutine(SetNormalPosition(_packages.Count * VERTICAL_OFFSET));

        //Toogle back and select 'current package'
        CurrentSelectedPackage = selectedPackage;
    }

    /// <summary>
    /// Sets the height, waits two frames, then resets the scroll position to the top left, waits
    /// two more frames, and only then re-enables scrolling.
    /// </summary>
    IEnumerator SetNormalPosition(float height)
    {
        _packagesContainer.sizeDelta = new Vector2(_packagesContainer.sizeDelta.x, height);

        yield return null;
        yield return null;

        _packagesContainer.anchoredPosition = new Vector2(0, 0);

        yield return null;
        yield return null;

        _scrollRect.inertia = true;
        _scrollRect.enabled = true;
    }

    /// <summary>
    /// Reports the current selection, which may be "all", on every hide, including the one started
    /// by the OK button.
    /// </summary>
    public override void Hide(System.Action onHideFinish = null)
    {
        if (_onFinishSelection != null)
            _onFinishSelection(_currentSelectedPackage);

        base.Hide(onHideFinish);
    }

    //package selector for ALL button
    public void ToggleAll(bool isOn)
    {
        _allButtonBack.SetActive(isOn);
        _singleButtonBack.SetActive(!isOn);
        _allButtonText.color = !isOn ? _offColor : _onColor;
        _singleButtonText.color = !isOn ? _onColor : _offColor;

        if (isOn)
            CurrentSelectedPackage = "all";
        else
            CurrentSelectedPackage = !string.IsNullOrEmpty(_prevSelectedPackage) ? _prevSelectedPackage : _packages[0].CurrentPackage;
    }
}

/*
 * Represents one row in the class list. It stores the class name in its Text label, swaps
 * background colour and icon visibility in SetSelected, and passes its name to OnSelectAction when
 * OnSelect is called.
 */
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DashboardClassSelectorClass : MonoBehaviour
{
    /// <summary>
    /// The name lives only in the label text, so reading it returns whatever the label currently
    /// shows.
    /// </summary>
    public string ClassName {
        get { return _classNameText.text; }
        set { _classNameText.text = value; }
    }

    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private Text _classNameText;
    [SerializeField]
    private Image _iconImage;
    [SerializeField]
    private Color _unselectedBackgroundColor = Color.white;
    [SerializeField]
    private Color _selectedBackgroundColor = Color.white;

    public Action<string> OnSelectAction;

    public void SetSelected(bool value)
    {
        _backgroundImage.color = value ? _selectedBackgroundColor : _unselectedBackgroundColor;
        _iconImage.enabled = value;
    }

    public void OnSelect()
    {
        if (OnSelectAction != null) OnSelectAction(ClassName);
    }
}

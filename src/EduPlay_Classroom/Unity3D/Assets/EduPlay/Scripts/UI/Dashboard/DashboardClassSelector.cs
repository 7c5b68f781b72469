/*
 * Lists class names in a scrollable window and reports the user's pick. Init destroys the previous
 * rows, creates one row per name from a prefab, highlights the current class, and wires each row
 * to record the pending choice and recolour all rows. It then starts SetNormalPosition, which
 * sizes the content and scrolls so the selected row sits near the top. OnEnable repeats that
 * scroll each time the window is activated. The submit button hides the window and calls the
 * completion action only when the pick differs from the class passed to Init.
 */
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardClassSelector : AnimatedWindow
{
    [SerializeField]
    private Button _submitButton;
    [SerializeField]
    private RectTransform _contentContainer;
    [SerializeField]
    private DashboardClassSelectorClass _classPrefab;
    [SerializeField]
    private ScrollRect _scrollRect;

    /// <summary>
    /// Fixed row height used for both content height and scroll offset. Example: with selected
    /// index 3, the offset is 120 × 2 = 240, which leaves one row above the selection visible.
    /// </summary>
    private const float RECORD_HEIGHT = 120.0f;

    private string _startedClassName;
    private string _currentSelectedClass;
    private Action<string> _onFinishSelection;
    private List<DashboardClassSelectorClass> _classList = new List<DashboardClassSelectorClass>();
    /// <summary>
    /// Not reset by ClearContentList, so if the current class is missing from a new list, the
    /// previous index is reused for scrolling.
    /// </summary>
    private int _selectedClassIndex;

    protected override void Start()
    {
        base.Start();
        if (_submitButton != null)
        {
            _submitButton.onClick.AddListener(() =>
            {
                App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                App.Instance.WindowManager.HideWindow(null, false);
                if (_onFinishSelection != null && _startedClassName != _currentSelectedClass)
                {
                    _onFinishSelection(_currentSelectedClass);
                }
            });
        }
    }

    public void OnEnable()
    {
        // If this runs before any Init, the list is empty and the content height is set to 0.
        StartCoroutine(SetNormalPosition(RECORD_HEIGHT * Math.Max(0, _selectedClassIndex - 1), RECORD_HEIGHT * _classList.Count));
    }

    public void Init(string currentClassName, string[] allClasses, Action<string> selectionComplete)
    {
        ClearContentList();
        _startedClassName = currentClassName;
        _currentSelectedClass = currentClassName;
        _onFinishSelection = selectionComplete;

        for (int i = 0; i < allClasses.Length; i++)
        {
            var classGO = Instantiate(_classPrefab);
            classGO.name = "class_" + allClasses[i];
            classGO.ClassName = allClasses[i];
            classGO.transform.SetParent(_contentContainer, false);
            // Each row's callback compares by name, so duplicate class names highlight together.
            classGO.OnSelectAction = (string name) =>
            {
                _currentSelectedClass = name;
                _classList.ForEach(cls => cls.SetSelected(cls.ClassName == name));
            };

            if (classGO.ClassName == currentClassName)
            {
                classGO.SetSelected(true);
                _selectedClassIndex = i;
            }

            _classList.Add(classGO);
        }
        StartCoroutine(SetNormalPosition(RECORD_HEIGHT * Math.Max(0, _selectedClassIndex - 1), RECORD_HEIGHT * _classList.Count));
    }
    /// <summary>
    /// Waits two frames before each change so layout can update in between. Inertia is off while
    /// content size and position are forced, and is turned back on at the end.
    /// </summary>
    private IEnumerator SetNormalPosition(float offset, float contentHeight)
    {
        _scrollRect.inertia = false;
        yield return null;
        yield return null;
        _contentContainer.sizeDelta = new Vector2(0, contentHeight);
        yield return null;
        yield return null;
        _contentContainer.anchoredPosition = new Vector2(0, offset);
        yield return null;
        yield return null;
        _scrollRect.inertia = true;
    }

    private void ClearContentList()
    {
        for (int i = _contentContainer.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate removes the old rows at once, before new ones are parented. Walking
            // the children from the end keeps the remaining indices valid while they are removed.
            DestroyImmediate(_contentContainer.GetChild(i).gameObject);
        }

        _classList.Clear();
        _startedClassName = null;
        // The completion action is cleared here and reassigned by Init right after.
        _onFinishSelection = null;
    }
}

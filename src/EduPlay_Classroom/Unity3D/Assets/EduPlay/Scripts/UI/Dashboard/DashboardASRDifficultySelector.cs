/*
 * Lets the user pick a speech-recognition difficulty in a window. Each ASRDifficultySelectorItem
 * holds one difficulty and reports it through selectAction. Init points every item's selectAction
 * at a closure that records the pending choice and recolours all items. The submit button hides
 * the window and calls the completion action only when the choice differs from the saved user
 * setting. Hide clears every item's selectAction, so Init must run again before the next show for
 * taps to have any effect.
 */
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ASRDifficultySelectorItem : MonoBehaviour
{
    public AppSettings.ASRDifficulty ASRDifficulty;
    public Action<AppSettings.ASRDifficulty> selectAction;

    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private Text _captionText;
    [SerializeField]
    private Image _iconImage;
    [SerializeField]
    private Color _selectedBackColor = Color.white, _unselectedBackColor = Color.white;
    [SerializeField]
    private Color _selectedTextColor = Color.white, _unselectedTextColor = Color.white;

    public string Caption {
        get {
            return _captionText.text;
        }
    }

    public void SetSelected(bool value)
    {
        _backgroundImage.color = value ? _selectedBackColor : _unselectedBackColor;
        _captionText.color = value ? _selectedTextColor : _unselectedTextColor;
        // The icon is visible only on the selected item.
        _iconImage.enabled = value;
    }

    public void OnSelect()
    {
        // After the window's Hide has cleared selectAction, a tap does nothing.
        if (selectAction != null) selectAction(ASRDifficulty);
    }
}

namespace Dramevio.PreSchool.UI
{
    public class DashboardASRDifficultySelector : AnimatedWindow
    {
        public List<ASRDifficultySelectorItem> _diffItems = new List<ASRDifficultySelectorItem>();

        [SerializeField]
        private Button _submitButton;

        private AppSettings.ASRDifficulty _currentSelectedDifficulty;
        private Action<AppSettings.ASRDifficulty> _onFinishSelection;

        protected override void Start()
        {
            base.Start();
            if (_submitButton != null)
            {
                _submitButton.onClick.AddListener(() =>
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
                    App.Instance.WindowManager.HideWindow(null, false);
                    // The choice is compared with the setting stored now, not with the value read
                    // at Init, so reselecting the saved level reports nothing.
                    if (_onFinishSelection != null && _currentSelectedDifficulty != AppSettings.Instance.UserSettings.ASRDifficultyLevel)
                    {
                        _onFinishSelection(_currentSelectedDifficulty);
                    }
                });
            }
        }

        public override void Hide(Action onHideFinish = null)
        {
            _diffItems.ForEach(i => i.selectAction = null);
            base.Hide(onHideFinish);
        }

        internal void Init(Action<AppSettings.ASRDifficulty> selectionComplete)
        {
            _onFinishSelection = selectionComplete;
            _currentSelectedDifficulty = AppSettings.Instance.UserSettings.ASRDifficultyLevel;

            // Initial highlight follows the saved setting, and items sharing the same difficulty
            // value all highlight together.
            _diffItems.ForEach(i => i.SetSelected(i.ASRDifficulty == AppSettings.Instance.UserSettings.ASRDifficultyLevel));
            _diffItems.ForEach(i => i.selectAction = (AppSettings.ASRDifficulty diffLevel) => {
                _currentSelectedDifficulty = diffLevel;
                _diffItems.ForEach(di => di.SetSelected(di.ASRDifficulty == diffLevel));
            });
        }
    }
}

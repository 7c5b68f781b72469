/*
 * Keeps a group of difficulty toggles in step with the stored ASR difficulty setting. On enable,
 * every toggle is switched off and the one whose target matches the setting is switched on. A tap
 * stores the new level, sends it to analytics and moves the highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{    
    public class DifficultyLevelController : MonoBehaviour
    {
        [SerializeField]
        private List<DifficultyLevelToggle> _toggles;

        public void OnEnable()
        {
            InitToggles();
        }

        public void ChangeDifficultyLevel(DifficultyLevelToggle toggle)
        {
            // Tapping the level that is already selected returns early, so no analytics event is
            // sent and the highlight stays as it is.
            if (toggle.TargetASRDifficulty == AppSettings.Instance.UserSettings.ASRDifficultyLevel)
                return;

            AnalyticsService.SetASRDifficultyEvent(toggle.TargetASRDifficulty.ToString());
            AppSettings.Instance.UserSettings.ASRDifficultyLevel = toggle.TargetASRDifficulty;
            // Every toggle is switched off first, so only the chosen one ends up highlighted.
            DisableAllImages();
            ToggleLanguage(toggle);
        }

        // Used via Unity editor
        public void PlaySound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
        }
        
        private void InitToggles()
        {
            DisableAllImages();

            var toggleFromSettings = _toggles.Find(x => x.TargetASRDifficulty == AppSettings.Instance.UserSettings.ASRDifficultyLevel);
            ToggleLanguage(toggleFromSettings);
        }

        private void DisableAllImages()
        {
            foreach (var toggle in _toggles)
                toggle.Toggle(false);
        }

        private void ToggleLanguage(DifficultyLevelToggle toggle)
        {
            toggle.Toggle(true);
        }
    }
}

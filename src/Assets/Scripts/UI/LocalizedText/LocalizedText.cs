/*
 * Keeps a Text and/or TextMesh on this object filled with the string found by dictionary id and
 * string id. It refreshes the text on enable, when the ids are changed from code, and whenever the
 * user language changes while the object is enabled.
 */
using Dramevio.Common.Localization;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Dramevio.PreSchool
{
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Raised after a refresh that wrote at least one text component; it is not raised when
        /// either id is empty.
        /// </summary>
        public Action OnLocalizationTextUpdated;

        [SerializeField] private string _dictionaryId;
        [SerializeField] private string _stringId;

        private Text _textUI;
        private TextMesh _textMesh;

        private void OnEnable()
        {
            _textUI = GetComponent<Text>();
            _textMesh = GetComponent<TextMesh>();

            // Ensures the App exists before the language-change subscription on the next line.
            App.CreateIfNotExists();
            Dramevio.Core.AppSettings.Instance.UserSettings.OnLanguageChanged += SetLocalizedText;
            SetLocalizedText();
        }

        public void SetLocalizationId(string dictionaryId, string stringId)
        {
            _dictionaryId = dictionaryId;
            _stringId = stringId;
            SetLocalizedText();
        }

        private void SetLocalizedText()
        {
            // With either id empty, the texts are left as they are.
            if (string.IsNullOrEmpty(_dictionaryId) || string.IsNullOrEmpty(_stringId))
            {
                return;
            }
            bool wasSet = false;
            if (_textUI != null)
            {
                _textUI.text = LocalizationManager.GetString(_dictionaryId, _stringId);
                wasSet = true;
            }
            if (_textMesh != null)
            {
                _textMesh.text = LocalizationManager.GetString(_dictionaryId, _stringId);
                wasSet = true;
            }
            if (wasSet && OnLocalizationTextUpdated != null)
            {
                OnLocalizationTextUpdated();
            }
        }

        private void OnDisable()
        {
            // Skips the unsubscription when no App exists.
            if (App.Exists)
            {
                Dramevio.Core.AppSettings.Instance.UserSettings.OnLanguageChanged -= SetLocalizedText;
            }
        }
    }
}

/*
 * Sets a Text on this object to the localized string for its dictionary id and string id. This
 * happens on enable, when the ids are set from code, and after each language change while the
 * object is enabled.
 */
using Dramevio.Common.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class LocalizedTopicTitle : MonoBehaviour
    {
        [SerializeField] private string _dictionaryId;
        [SerializeField] private string _stringId;

        private Text _textUnity;

        private void OnEnable()
        {
            _textUnity = GetComponent<Text>();
            Dramevio.Core.AppSettings.Instance.UserSettings.OnLanguageChanged += SetLocalizedText;
            SetLocalizedText();
        }

        /// <summary>
        /// Stores the ids and refreshes at once; before OnEnable has run, the Text is not cached
        /// yet, so the ids take effect only on enable.
        /// </summary>
        public void SetLocalizationId(string dictionaryId, string stringId)
        {
            _dictionaryId = dictionaryId;
            _stringId = stringId;
            SetLocalizedText();
        }

        private void SetLocalizedText()
        {
            // Missing ids are logged with the parent and object names, and the text is left
            // unchanged.
            if (string.IsNullOrEmpty(_dictionaryId) || string.IsNullOrEmpty(_stringId))
            {
                Debug.LogError("No localization keys set at " + transform.parent.name + "/" + name + " object");
                return;
            }
            if (_textUnity != null)
            {
                _textUnity.text = LocalizationManager.GetString(_dictionaryId, _stringId);
            }
        }

        private void OnDisable()
        {
            // Removes the handler added in OnEnable, so a disabled title is not updated.
            Dramevio.Core.AppSettings.Instance.UserSettings.OnLanguageChanged -= SetLocalizedText;
        }
    }
}

/*
 * A row for one word that shows its picture and text and has two play buttons, one for the
 * reference recording and one for the user's. Each plays a single clip through the base class,
 * without the animation padding.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.BestResults
{
    public class BestResultsUserWord : BestResultsUserBaseWord
    {
        [SerializeField] private UnityEngine.UI.Image _objImage;
        [SerializeField] private UnityEngine.UI.Text _word;
        [SerializeField] private UnityEngine.UI.Button _playEtalonAudioButton;

        public void Init(Texture2D image, string word, int points, string etalonAudio, string userAudio, System.Action<List<string>, bool> onAudioActivated, System.Action onStopPlayback)
        {
            _onAudioActivated = onAudioActivated;
            _onStopPlayback = onStopPlayback;
            _word.text = word;
            if (image != null)
            {
                Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f));
                _objImage.sprite = sprite;
            }



            _playEtalonAudioButton.onClick.AddListener(() =>
            {
                // The reference path gets the server's media host prepended, while the user path
                // is used as given.
                OnPlayAudioButtonClick(App.Instance.ServerInfo.mediaHost + etalonAudio);
            });

            _playAudioButton.onClick.AddListener(() =>
            {
                OnPlayAudioButtonClick(userAudio);
            });

            ResetProgress();
        }

        private void OnPlayAudioButtonClick(string audio)
        {
            // A click while ready stops other playback and starts this clip. A click while playing
            // only stops.
            if (_playState == PlayState.ReadyToPlay)
            {
                _onStopPlayback.Invoke();
                StartCoroutine(LoadAndPlay(new List<string>() { audio }, false));
            }
            else
            {
                _onStopPlayback.Invoke();
            }
        }
    }
}

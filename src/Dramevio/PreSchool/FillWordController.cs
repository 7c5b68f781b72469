/*
 * Runs a fill-in-the-word letter game as coroutines the caller sequences. ShowWordSilhouette
 * spawns silhouettes of the word. HighlightNextLetter picks one as the drag target.
 * ShowBottomLetters spawns draggable letters whose wrappers point at that target.
 * WaitPlayerInteraction waits for a drop and records LastResult. HighlightNextLetter has to run
 * before ShowBottomLetters, since each wrapper copies _currentDragTarget when it is created, and
 * UpdateBottomLetters respawns the letters so they pick up a new target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core.Audio;
using Dramevio.Core;

namespace Dramevio.PreSchool
{
    public class FillWordController : MonoBehaviour
    {
        /// <summary>
        /// WaitPlayerInteraction sets LastResult to SUCCESS or FAIL after a completed drag.
        /// </summary>
        public enum Result
        {
            CANCEL,
            SUCCESS,
            FAIL,
        }

        /// <summary>
        /// Distance at which the drag arrow reaches full scale: at 34.5 units the scale is 0.5, and
        /// Lerp clamps any longer distance to 1.
        /// </summary>
        private const float MIN_ARROW_DISTANCE = 69;

        public const string AUDIO_CHANNEL_LETTER = "audiochannel_letter";
        private const string LETTER_MIXER_PATH = "Sounds/mixers/abc_letter_mixer";

        [SerializeField] private Transform _arrow;

        [SerializeField] private LetterSilhouette[] _wordLetterSilhouettePrefabs;
        [SerializeField] private FillWordGameLetter[] _lettersPrefabs;

        [SerializeField] private Transform[] _wordLettersPlaceholders;
        [SerializeField] private Transform[] _bottomLettersPlaceholders;

        private List<GameObject> _letterSilhouettes = new List<GameObject>();
        private GameObject _currentDragTarget;

        private FillWordInteractableLetterWrapper[] _interactableLetters;

        public Result LastResult { get; private set; }

        public void Init()
        {
            // The channel is created under AUDIO_CHANNEL_LETTER so ClearObjects can remove it by
            // the same name.
            var audioChannel = App.Instance.AudioManager.CreateCustomChannel(AUDIO_CHANNEL_LETTER, 1f, true);
            var mixer = Resources.Load<UnityEngine.Audio.AudioMixer>(LETTER_MIXER_PATH);
            // Sends the channel through the "Master" group of the mixer loaded from Resources.
            audioChannel.SetMixer(mixer, "Master");
        }

        public IEnumerator ShowWordSilhouette(string word)
        {
            for (int i = 0; i < word.Length; i++)
            {
                // Letters past the last placeholder are dropped, so a long word is cut short.
                if (i >= _wordLettersPlaceholders.Length)
                {
                    Debug.LogError("too big word");
                    break;
                }

                // Takes the first prefab whose Symbol equals the character exactly. Without a
                // match nothing is added to _letterSilhouettes, so later silhouettes shift down:
                // for "CAT" with no A prefab the list is [C, T].
                var letter = Array.Find(_wordLetterSilhouettePrefabs, item => item.Symbol == word[i]);
                if (letter != null)
                {
                    var spawnedLetter = Instantiate(letter);

                    spawnedLetter.transform.parent = _wordLettersPlaceholders[i];
                    spawnedLetter.transform.localPosition = Vector3.zero;
                    spawnedLetter.gameObject.SetActive(true);
                    _letterSilhouettes.Add(spawnedLetter.gameObject);
                }
                else
                {
                    Debug.LogError("letter " + word[i] + "not found");
                }
            }

            yield return true;
        }

        public IEnumerator WaitPlayerInteraction()
        {
            // The coroutine resumes once the waiter finishes.
            var waiterDrag = new WaitForDragApply(_interactableLetters);
            yield return waiterDrag;

            // Every letter gets OnInteractionEnable after the wait, whatever the outcome.
            foreach (var item in _interactableLetters)
            {
                item.OnInteractionEnable();
            }

            // If the waiter is not done, LastResult keeps its earlier value and the arrow is left
            // as it is.
            if (waiterDrag.IsDone)
            {
                _arrow.gameObject.SetActive(false);
                var interactableLetter = (FillWordInteractableLetterWrapper)waiterDrag.Current;
                LastResult = waiterDrag.Success ? Result.SUCCESS : Result.FAIL;
                if (waiterDrag.Success)
                {
                    yield break;
                }
                else
                {
                    // A wrong drop slides the letter back to its start over 0.25 seconds before
                    // releasing it.
                    yield return interactableLetter.Letter.MoveTo(interactableLetter.LetterInitialPosition, 0.25f);
                    interactableLetter.Letter.OnRelease();
                }
            }
        }

        public IEnumerator UpdateBottomLetters()
        {
            yield return true;

            // The characters are read before the letters are destroyed, so the same letters
            // respawn in the same order under the current drag target.
            var letters = new char[_interactableLetters.Length];

            for (int i = 0; i < _interactableLetters.Length; i++)
            {
                letters[i] = _interactableLetters[i].Letter.CharSymbol;
                Destroy(_interactableLetters[i].gameObject);
            }

            yield return ShowBottomLetters(letters);
        }

        public IEnumerator PlayFail()
        {
            yield return true;
        }

        public IEnumerator HighlightNextLetter(int letterNum)
        {
            // letterNum indexes spawned silhouettes, not word positions; an index past the list
            // end throws.
            _currentDragTarget = _letterSilhouettes[letterNum];
            yield return true;
        }

        public IEnumerator ShowBottomLetters(char[] letters)
        {
            // The array is reused when its length matches. Slots for unmatched letters, or past
            // the placeholders, keep whatever they held before.
            if (_interactableLetters == null || _interactableLetters.Length != letters.Length)
            {
                _interactableLetters = new FillWordInteractableLetterWrapper[letters.Length];
            }

            for (int i = 0; i < letters.Length; i++)
            {
                if (i >= _bottomLettersPlaceholders.Length)
                {
                    Debug.LogError("too many letters");
                    break;
                }
                var letter = Array.Find(_lettersPrefabs, item => item.CharSymbol == letters[i]);
                if (letter != null)
                {
                    var spawnedLetterGameObject = Instantiate(letter);

                    spawnedLetterGameObject.transform.parent = _bottomLettersPlaceholders[i];
                    spawnedLetterGameObject.transform.localPosition = Vector3.zero;
                    spawnedLetterGameObject.gameObject.SetActive(true);

                    // Each wrapper stores the drag target as it is at spawn time.
                    var wrapper = spawnedLetterGameObject.gameObject.AddComponent<FillWordInteractableLetterWrapper>();
                    wrapper.Letter = spawnedLetterGameObject;
                    wrapper.DragApplyZone = _currentDragTarget;

                    _interactableLetters[i] = wrapper;
                    // Dragging a letter then redraws the guide arrow.
                    wrapper.LetterDragged += OnLetterDragged;

                }
                else
                {
                    Debug.LogError("letter " + letters[i] + "not found");
                }
            }

            yield return true;
        }

        public IEnumerator PlayOutro()
        {
            yield return true;
        }

        public void ClearObjects()
        {
            UnitySingleton<App>.Instance.AudioManager.RemoveCustomChannel(AUDIO_CHANNEL_LETTER);
        }

        private void OnLetterDragged(FillWordGameLetter letter)
        {
            // The arrow starts at the centre of the letter's combined renderer bounds.
            var lettersBounds = RendererUtils.GetTotalBoundsByRenderers(letter.transform, false);
            var sourcePos = lettersBounds.center;
            var targetPos = _currentDragTarget.transform.position;
            // Matching z keeps the distance and direction in the XY plane.
            targetPos.z = sourcePos.z;

            _arrow.gameObject.SetActive(true);
            _arrow.transform.position = sourcePos;

            var distance = (targetPos - sourcePos).magnitude;
            var targetDir = (targetPos - sourcePos).normalized; ;
            _arrow.transform.up = targetDir;

            // Translate works in local space, so after aligning up with the direction this moves
            // the arrow 10 units toward the target.
            _arrow.transform.Translate(0, 10f, 0f);

            var scale = Mathf.Lerp(0f, 1f, distance / MIN_ARROW_DISTANCE);
            _arrow.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}

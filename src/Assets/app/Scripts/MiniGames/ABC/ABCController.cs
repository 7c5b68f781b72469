/*
 * Runs one alphabet mini-game board: it turns character arrays into a top word row, which contains
 * a question sign, and a bottom row of pickable letters, and fits both rows to the screen width.
 * Picks, drags, clicks and drops raised by the letter wrappers drive reactions on every symbol,
 * and the public coroutines play the intro, round start, success, failure and picture sequences.
 * The symbol lists, `_interactableLetters`, `_question` and `_droppedLetter` are shared by all of
 * these. `Init` must run first, because it records the start positions that later rounds restore.
 * `StartNextRound` must build a round before any interaction or result coroutine runs.
 * `PlaceBackground` separately stretches a three-part background mesh to the camera's view width.
 */
namespace Dramevio.PreSchool
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using UnityEngine.Audio;
    using Core.Audio;

    public class ABCController : MonoBehaviour
    {
        [SerializeField] private Transform _wordLettersPlaceholder;
        [SerializeField] private Transform _availableLettersPlaceholder;
        [SerializeField] private ABCGameLetter[] _allLettersPrefabs;
        [SerializeField] private ABCGameQuestion _questionSignPrefab;
        [SerializeField] float topLetterWidth;
        [SerializeField] float topLetterHeight;
        [SerializeField] float bottomLetterWidth;
        [SerializeField] MeshFilter _backgroudLeft;
        [SerializeField] MeshFilter _backgroundRight;
        [SerializeField] MeshFilter _backgroundMiddle;
        [SerializeField] Animator _introAnimator;
        [SerializeField] Tappable _wordTapable;
        [SerializeField] Tappable _iconTapable;
        [SerializeField] Camera _camera;
        [SerializeField] float _leftScreenIndentTop;
        [SerializeField] float _rightScreenIndentTop;
        [SerializeField] float _leftScreenIndentBottom;
        [SerializeField] float _rightScreenIndentBottom;

        [SerializeField] Animator _showPictureAnimator;
        [SerializeField] Transform _centerPicturePlaceholder;
        [SerializeField] Transform _cornerPicturePlaceholder;
        [SerializeField] Transform _arrow;
        /// <summary>
        /// Screen-pixel offset from the top-right corner; `Init` uses it to place the corner
        /// picture target.
        /// </summary>
        private readonly Vector2 _cornerPicturePlaceholderIndent = new Vector2(5, 5);

        /// <summary>
        /// Wrappers added to the bottom-row letters of the current round. `ClearField` sets this to
        /// null, so methods that read it are only valid between `StartNextRound` and `ClearField`.
        /// </summary>
        private InteractableLetterWrapper[] _interactableLetters;
        private List<ABCGameSymbol> _currentWordSymbols = new List<ABCGameSymbol>();
        private List<ABCGameSymbol> _pickableSymbols = new List<ABCGameSymbol>();
        /// <summary>
        /// Letter most recently dropped on the question sign. `PlayLetterWinAnimation`,
        /// `PlaySuccess` and `PlayFail` read it, and `PlayFail` resets it to null when it finishes.
        /// </summary>
        private ABCGameLetter _droppedLetter;
        private ABCGameQuestion _question;
        private Vector3 _pickableLettersPlaceholderStartPosition;
        private Vector3 _wordLetterPlaceholderStartPosition;
        private ParticleSystem _letterDestroyParticles;
        private GameObject _objectToShow;
        private Vector3 _centerPicturePlaceholderStartPosition;

        /// <summary>
        /// Lets `StartNextRound` skip `ResetObjects` when there is no earlier round to reset.
        /// </summary>
        private bool _firstRound = true;
        private Coroutine _bottomLettersPickCoroutine;
        private Coroutine _topLettersPickCoroutine;

        /// <summary>
        /// Reference screen width in pixels for the serialized indents. `Init` scales them by
        /// `Screen.width` divided by this value.
        /// </summary>
        private const float TARGET_SCREEEN_WIDTH = 872;
        /// <summary>
        /// World distance at which the drag arrow reaches full scale; below this distance it
        /// shrinks toward zero.
        /// </summary>
        private const float MIN_ARROW_DISTANCE = 69;
        public const string AUDIO_CHANNEL_LETTER = "audiochannel_letter";
        private const string LETTER_MIXER_PATH = "Sounds/mixers/abc_letter_mixer";

        /// <summary>
        /// True from the moment a letter is picked until it is released or dropped, or until
        /// `PlayFail` runs.
        /// </summary>
        public bool AnyLetterPicked { get; private set; }

        /// <summary>
        /// Valid only after a round with a '?' has been built, because `_question` is set in
        /// `CreateLetters`.
        /// </summary>
        public Transform QuestionTransform => _question.transform;

        /// <summary>
        /// Reset to false at the start of each `WaitPlayerInteraction`, and set to true only when
        /// that wait ends with a tap on the word or the icon.
        /// </summary>
        public bool UserTappedOnWord { get; private set; }

        public ABCGameLetter LastDroppedLetter { get { return _droppedLetter; } }

        /// <summary>
        /// Moves the corner placeholder to 5 by 5 pixels inside the top-right screen corner while
        /// keeping its own depth. It stores the start positions that `ClearField` and `ShowObject`
        /// restore, scales the indents to the current screen, and creates the letter audio channel
        /// that `ClearObjects` removes. The indents are scaled in place, so calling `Init` twice
        /// would scale them twice. Example: on a 1744-pixel-wide screen the multiplier is 2, so an
        /// indent of 20 becomes 40.
        /// </summary>
        public void Init()
        {
            var cornerPosition = _camera.ScreenToWorldPoint(new Vector3(Screen.width - _cornerPicturePlaceholderIndent.x, Screen.height - _cornerPicturePlaceholderIndent.y));
            cornerPosition.z = _cornerPicturePlaceholder.position.z;
            _cornerPicturePlaceholder.position = cornerPosition;
            _wordLetterPlaceholderStartPosition = _wordLettersPlaceholder.position;
            _pickableLettersPlaceholderStartPosition = _availableLettersPlaceholder.position;
            _centerPicturePlaceholderStartPosition = _centerPicturePlaceholder.position;

            float multiplier = Screen.width / TARGET_SCREEEN_WIDTH;
            _leftScreenIndentTop = _leftScreenIndentTop * multiplier;
            _rightScreenIndentTop = _rightScreenIndentTop * multiplier;
            _rightScreenIndentBottom = _rightScreenIndentBottom * multiplier;
            _leftScreenIndentBottom = _leftScreenIndentBottom * multiplier;

            var channel = App.Instance.AudioManager.CreateCustomChannel(AUDIO_CHANNEL_LETTER, 1, true);
            channel.SetMixer(Resources.Load<AudioMixer>(LETTER_MIXER_PATH), "Master");
        }

        /// <summary>
        /// Returns the wrapper whose letter matches `ch`. It returns the first match if the row
        /// holds duplicates, or null if there is none.
        /// </summary>
        public InteractableLetterWrapper GetPickableLetterTransformByChar(char ch)
        {
            var interactionLetter = Array.Find(_interactableLetters, item => item.Letter.CharSymbol == ch);
            if (interactionLetter != null)
            {
                return interactionLetter;
            }
            return null;
        }

        /// <summary>
        /// Destroys any picture shown earlier, then parents the new one to the center placeholder
        /// at unit scale. Only the direct children of the picture are moved to the mini_game layer.
        /// The placeholder is first moved back to its start position, because `MoveIconObject`
        /// leaves it at the corner.
        /// </summary>
        public void ShowObject(GameObject objectToShow)
        {
            if (_objectToShow)
            {
                Destroy(_objectToShow);
            }

            objectToShow.SetActive(true);
            _objectToShow = objectToShow;
            for (int i = 0; i < _objectToShow.transform.childCount; i++)
            {
                _objectToShow.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("mini_game");
            }

            _centerPicturePlaceholder.position = _centerPicturePlaceholderStartPosition;

            objectToShow.transform.parent = _centerPicturePlaceholder;
            objectToShow.transform.localScale = Vector3.one;
            objectToShow.transform.localPosition = Vector3.zero;

            var renderer = objectToShow.GetComponentInChildren<SpriteRenderer>();
            // Raises only the first SpriteRenderer found in the hierarchy by one sorting step.
            renderer.sortingOrder += 1;
            _showPictureAnimator.SetTrigger("show_picture_center");
        }

        /// <summary>
        /// Flies the center placeholder, with the picture on it, along a Bezier path to the center
        /// of the corner placeholder's render bounds over 0.5 s, while turning it a full 360
        /// degrees around z. The mover component is added only on the first call and reused after
        /// that.
        /// </summary>
        public IEnumerator MoveIconObject()
        {
            var moveCurve = _centerPicturePlaceholder.gameObject.GetComponent<BezierCurveMove>();
            if (moveCurve == null)
            {
                moveCurve = _centerPicturePlaceholder.gameObject.AddComponent<BezierCurveMove>();
            }

            moveCurve.SetMoveTime(0.5f);
            _showPictureAnimator.SetTrigger("show_picture_corner");

            var controlPoints = new List<Vector3>();
            var startPoint = _centerPicturePlaceholder.position;
            var endPoint = _cornerPicturePlaceholder.GetTotalBoundsByRenderers(true).center;

            // The start point takes the target depth so that the path moves only in x and y.
            startPoint.z = endPoint.z;
            var controlPoint1 = startPoint;
            controlPoint1.x -= 100;
            controlPoint1.y -= 200;

            var controlPoint2 = endPoint;
            // The second control point sits halfway between the start and the end, shifted 100
            // units to the right, which bends the path.
            controlPoint2.y = startPoint.y + (endPoint.y - startPoint.y) / 2;
            controlPoint2.x = 100 + startPoint.x + (endPoint.x - startPoint.x) / 2;

            controlPoints.Add(controlPoint1);
            controlPoints.Add(controlPoint2);


            var rotationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 360));
            moveCurve.SetRotationZCurve(rotationCurve);

            yield return moveCurve.StartMove(_centerPicturePlaceholder, startPoint, endPoint, controlPoints);
        }

        public IEnumerator PlayIntro()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/abc_intro");
            yield return _introAnimator.SetTriggerAndWait("intro", "wait_intro_exit");
        }

        public IEnumerator PlayOutro()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/abc_outro");
            yield return _introAnimator.SetTriggerAndWait("outro", "wait_outro_exit");
        }

        /// <summary>
        /// Builds a new round from the characters, resetting the previous round's lists first. The
        /// bottom row then appears one letter at a time at 0.1 s intervals, followed by the word
        /// row. Only the last word symbol gets true in `PlayAppearence`.
        /// </summary>
        public IEnumerator StartNextRound(char[] wordLetters, char[] pickableLetters)
        {
            if (!_firstRound)
            {
                ResetObjects();
            }

            // Waits one frame before building. On later rounds this comes after `ClearField` has
            // destroyed the old objects.
            yield return true;
            // The word row has to be built first, because it creates `_question`, which
            // `CreateAvailableLetters` assigns as the drop zone of every wrapper.
            CreateWordLetters(wordLetters);
            CreateAvailableLetters(pickableLetters);
            _firstRound = false;

            for (var i = 0; i < _pickableSymbols.Count; i++)
            {
                yield return new WaitForSeconds(0.1f);
                _pickableSymbols[i].gameObject.SetActive(true);
                yield return _pickableSymbols[i].PlayAppearence(false);
            }

            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                yield return new WaitForSeconds(0.1f);
                _currentWordSymbols[i].gameObject.SetActive(true);
                yield return _currentWordSymbols[i].PlayAppearence(i == _currentWordSymbols.Count - 1);
            }
        }

        /// <summary>
        /// Enables every bottom letter and then waits until either the word or icon tappable is
        /// clicked, or a drag on one of the letters ends. A tap disables the letters and fires the
        /// picture tap trigger. A successful drop records the letter as `_droppedLetter`. A failed
        /// drop slides the letter back to its initial position over 0.25 s and runs the normal
        /// release handling.
        /// </summary>
        public IEnumerator WaitPlayerInteraction()
        {
            UserTappedOnWord = false;
            var waitForClickOnWord = new WaitForTappableClick(new[] { _wordTapable, _iconTapable }, true);

            var waiterDrag = new WaitForDragApply(_interactableLetters);
            foreach (var interactable in _interactableLetters)
            {
                interactable.OnInteractionEnable();
            }

            yield return new WaitSome(waitForClickOnWord, waiterDrag);

            if (waitForClickOnWord.IsDone)
            {
                foreach (var interactable in _interactableLetters)
                {
                    interactable.OnInteractionDisable();
                }
                _showPictureAnimator.SetTrigger("tap");

                UserTappedOnWord = true;
            }
            else if (waiterDrag.IsDone)
            {
                _arrow.gameObject.SetActive(false);
                var interactableLetter = (InteractableLetterWrapper)waiterDrag.Current;
                if (waiterDrag.Success)
                {
                    _droppedLetter = interactableLetter.Letter;
                    _droppedLetter.OnDroppedOverQuestion();
                }
                else
                {
                    yield return interactableLetter.Letter.MoveTo(interactableLetter.LetterInitialPosition, 0.25f);
                    interactableLetter.Letter.OnRelease();
                    OnLetterReleased(interactableLetter.Letter);
                }
            }
        }

        /// <summary>
        /// Destroys every symbol of the round, puts both placeholders back at the start positions
        /// recorded in `Init`, and unhooks the pick and drop handlers. The lists keep their
        /// destroyed entries until the next `StartNextRound` calls `ResetObjects`.
        /// </summary>
        public IEnumerator ClearField()
        {
            yield return true;
            for (var i = 0; i < _pickableSymbols.Count; i++)
            {
                Destroy(_pickableSymbols[i].gameObject);
            }

            _availableLettersPlaceholder.position = _pickableLettersPlaceholderStartPosition;

            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                Destroy(_currentWordSymbols[i].gameObject);
            }

            _wordLettersPlaceholder.position = _wordLetterPlaceholderStartPosition;

            for (var i = 0; i < _interactableLetters.Length; i++)
            {
                _interactableLetters[i].LetterPicked -= OnLetterPicked;
                _interactableLetters[i].LetterDroppedOverQuestionSign -= OnLetterDroppedOnQuestion;
            }
            _interactableLetters = null;
        }

        /// <summary>
        /// Snaps the dropped letter onto the question sign with zero duration and waits 0.1 s. It
        /// then plays the sign's destroy animation and a win jump sized by the absolute x value of
        /// the sign's world scale.
        /// </summary>
        public IEnumerator PlayLetterWinAnimation()
        {
            yield return _droppedLetter.MoveTo(_question.transform.position, 0f);
            yield return new WaitForSeconds(0.1f);
            _question.PlayDestroyAnimation();
            yield return _droppedLetter.PlayWinJumpAnimation(Math.Abs(_question.transform.lossyScale.x));
        }

        /// <summary>
        /// Builds one list of the bottom symbols followed by the word symbols, removes the dropped
        /// letter from its bottom slot and writes it into the question's slot. Example: bottom
        /// [A,B,C] with B dropped and word [?,A,T] gives [A,C,?,A,T], then [A,C,B,A,T]. `IndexOf`
        /// returns -1 if `_question` is missing from the list, so this requires a '?' in the word.
        /// Two passes of `PlayRoundWin` follow, and only the last call passes true.
        /// </summary>
        public IEnumerator PlaySuccess()
        {
            _showPictureAnimator.SetTrigger("hide_picture");

            var allSymbols = new List<ABCGameSymbol>();
            allSymbols.AddRange(_pickableSymbols);
            allSymbols.AddRange(_currentWordSymbols);
            allSymbols.Remove(_droppedLetter);

            var questionIndex = allSymbols.IndexOf(_question);
            allSymbols[questionIndex] = _droppedLetter;

            for (var i = 0; i < allSymbols.Count; i++)
            {
                if (allSymbols[i] != _droppedLetter)
                {
                    allSymbols[i].OnPlayerReleasedOtherLetter();
                }

                yield return allSymbols[i].PlayRoundWin(false);
                yield return new WaitForSeconds(0.1f);
            }

            for (var i = 0; i < allSymbols.Count; i++)
            {
                if (allSymbols[i] != _question)
                {
                    yield return allSymbols[i].PlayRoundWin(i == allSymbols.Count - 1);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        /// <summary>
        /// Stops both pick cascades and finds the wrapper of `_droppedLetter`, which must be set
        /// and must belong to the current bottom row. The particle color is taken from that letter
        /// before it is destroyed, and the letter then sits on the sign for 0.3 s before
        /// `PlayDestroy`. After the other symbols react and the sign's emotion ends, the letter
        /// returns to its initial position and appears again.
        /// </summary>
        public IEnumerator PlayFail()
        {
            if (_topLettersPickCoroutine != null)
            {
                StopCoroutine(_topLettersPickCoroutine);
                _topLettersPickCoroutine = null;
            }

            if (_bottomLettersPickCoroutine != null)
            {
                StopCoroutine(_bottomLettersPickCoroutine);
                _bottomLettersPickCoroutine = null;
            }

            AnyLetterPicked = false;

            var letterInteractable = Array.Find(_interactableLetters, item => item.Letter == _droppedLetter);

            var mainModule = _letterDestroyParticles.main;
            mainModule.startColor = letterInteractable.Letter.DestroyParticlesColor;

            _droppedLetter.OnDroppedOverQuestion();
            yield return _droppedLetter.MoveTo(_question.transform.position, 0);
            yield return new WaitForSeconds(0.3f);
            _droppedLetter.PlayDestroy();

            for (var i = 0; i < _pickableSymbols.Count; i++)
            {
                if (_pickableSymbols[i] != _droppedLetter)
                {
                    _pickableSymbols[i].OnPlayerDroppedWrongLetter();
                }
            }

            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                _currentWordSymbols[i].OnPlayerDroppedWrongLetter();
            }
            yield return _question.WaitWinEmotionEnd();

            yield return letterInteractable.Letter.MoveTo(letterInteractable.LetterInitialPosition);
            yield return _droppedLetter.PlayAppearence(true);

            _droppedLetter = null;
        }

        /// <summary>
        /// Turns user interaction on or off for every wrapper except `exceptLetter`, whose state is
        /// left unchanged. A null `exceptLetter` affects all wrappers.
        /// </summary>
        public void SetInteractable(bool interactable, ABCGameLetter exceptLetter = null)
        {
            Debug.Log("set interactable " + interactable);
            for (int i = 0; i < _interactableLetters.Length; i++)
            {
                if (exceptLetter == null || _interactableLetters[i].Letter != exceptLetter)
                {
                    _interactableLetters[i].UserInteractionEnabled = interactable;
                }
            }
        }

        /// <summary>
        /// Blocks letter input while each word symbol, in left-to-right order, plays its part of
        /// saying the word, with 0.05 s gaps. Input is re-enabled only if the coroutine runs to the
        /// end.
        /// </summary>
        public IEnumerator LettersPlayWordSay()
        {
            SetInteractable(false);
            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                yield return _currentWordSymbols[i].PlaySayWord(i == _currentWordSymbols.Count - 1);
                yield return new WaitForSeconds(0.05f);
            }
            SetInteractable(true);
        }

        #region Game Logic
        /// <summary>
        /// Lays out the top row and, if it is wider than the space between the top indents, shrinks
        /// it uniformly. Example: 600 units allowed for an 800-unit word gives a scale of 0.75. The
        /// placeholder's BoxCollider is then fitted to the render bounds of all letters, and the
        /// row is shifted so its bounds are centered on the screen's middle x.
        /// </summary>
        private void CreateWordLetters(char[] letters)
        {
            _wordLettersPlaceholder.localScale = Vector3.one;
            float rightScreenBorder = _camera.ScreenToWorldPoint(new Vector3(Screen.width - _rightScreenIndentTop, 0)).x;
            float leftScreenBorder = _camera.ScreenToWorldPoint(new Vector3(_leftScreenIndentTop, 0)).x;
            float maxWordWidth = rightScreenBorder - leftScreenBorder;

            float wordWidth;
            var symbols = CreateLetters(letters, _wordLettersPlaceholder, topLetterWidth, out wordWidth);

            if (wordWidth > maxWordWidth)
            {
                float scale = maxWordWidth / wordWidth;
                _wordLettersPlaceholder.localScale = new Vector3(scale, scale, scale);
            }

            // Null entries are the spaces, the question sign and any character without a prefab.
            // The question sign is already in `_currentWordSymbols`, because `CreateLetters` adds
            // it there directly.
            for (var i = 0; i < symbols.Length; i++)
            {
                if (symbols[i] != null)
                {
                    symbols[i].AppearOnBottom = false;
                    symbols[i].EnableCollider(false);
                    _currentWordSymbols.Add(symbols[i]);
                }
            }

            var allBounds = _wordLettersPlaceholder.GetTotalBoundsByRenderers(true);

            var collider = _wordLettersPlaceholder.GetComponent<BoxCollider>();
            collider.center = _wordLettersPlaceholder.InverseTransformPoint(allBounds.center);
            // The collider's size is taken from world bounds while its center is converted to
            // local space.
            collider.size = new Vector3(allBounds.size.x, allBounds.size.y);

            var centerX = _camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, 0, 0)).x;
            _wordLettersPlaceholder.Translate(centerX - allBounds.center.x, 0, 0);
            // Sorting by world x puts the question sign in its visual slot, so the sequential
            // animations and `LettersPlayWordSay` run from left to right.
            _currentWordSymbols.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        }

        /// <summary>
        /// Lays out the bottom row the same way as the top row, using the bottom indents. If
        /// centering would push its left edge past the left border, it shifts the row right until
        /// that edge meets the border. Each letter then gets an interaction wrapper whose drop zone
        /// is `_question`, with all four handlers attached.
        /// </summary>
        private void CreateAvailableLetters(char[] letters)
        {
            _availableLettersPlaceholder.localScale = Vector3.one;
            float leftScreenBorder = _camera.ScreenToWorldPoint(new Vector3(_leftScreenIndentBottom, 0)).x;
            float rightScreenBorder = _camera.ScreenToWorldPoint(new Vector3(Screen.width - _rightScreenIndentBottom, 0)).x;
            float maxWordWidth = rightScreenBorder - leftScreenBorder;

            float wordWidth;
            var symbols = CreateLetters(letters, _availableLettersPlaceholder, bottomLetterWidth, out wordWidth);

            if (wordWidth > maxWordWidth)
            {
                float scale = maxWordWidth / wordWidth;
                _availableLettersPlaceholder.localScale = new Vector3(scale, scale, scale);
            }

            var allBounds = _availableLettersPlaceholder.GetTotalBoundsByRenderers(true);
            var centerX = _camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, 0, 0)).x;

            var translationX = centerX - allBounds.center.x;
            _availableLettersPlaceholder.Translate(translationX, 0, 0);

            if (allBounds.min.x + translationX < leftScreenBorder)
            {
                _availableLettersPlaceholder.Translate(leftScreenBorder - allBounds.min.x - translationX, 0, 0);
            }

            // Removes the null slots left by spaces and '?' so that wrapper indices match the
            // pickable symbols.
            symbols = Array.FindAll(symbols, item => item != null);
            _pickableSymbols.AddRange(symbols);
            _interactableLetters = new InteractableLetterWrapper[symbols.Length]; ;
            for (var i = 0; i < symbols.Length; i++)
            {
                var symbol = symbols[i];
                symbol.EnableCollider(true);
                symbol.AppearOnBottom = true;
                var interactionWrapper = symbol.gameObject.AddComponent<InteractableLetterWrapper>();
                interactionWrapper.Letter = symbol;
                interactionWrapper.DragApplyZone = _question.gameObject;
                interactionWrapper.LetterPicked += OnLetterPicked;
                interactionWrapper.LetterDroppedOverQuestionSign += OnLetterDroppedOnQuestion;
                interactionWrapper.LetterDragged += OnLetterDragged;
                interactionWrapper.LetterClicked += OnLetterClicked;
                _interactableLetters[i] = interactionWrapper;
            }
        }
        /// <summary>
        /// A click on a letter is handled the same way as releasing it.
        /// </summary>
        private void OnLetterClicked(ABCGameLetter letter)
        {
            letter.OnRelease();
            OnLetterReleased(letter);
        }

        /// <summary>
        /// Turns the question sign toward the dragged letter. The arrow is placed at the center of
        /// the letter's bounds, pointed at the sign's center at the same depth, and pushed 10 units
        /// along its own up axis. Mathf.Lerp clamps its factor, so the scale is distance / 69 up to
        /// a maximum of 1. Example: at 34.5 units the arrow is half size, and at 69 units or more
        /// it is full size.
        /// </summary>
        private void OnLetterDragged(ABCGameLetter letter)
        {
            _question.LookToPosition(letter.transform.position);
            var letterBounds = letter.transform.GetTotalBoundsByRenderers();
            var letterTransform = letterBounds.center;
            var signTransform = _question.Center;
            signTransform.z = letterTransform.z;

            _arrow.gameObject.SetActive(true);
            _arrow.transform.position = letterTransform;
            var arrowDistance = (signTransform - letterTransform).magnitude;
            var arrowDirection = (signTransform - letterTransform).normalized;
            _arrow.transform.up = arrowDirection;
            _arrow.transform.Translate(0, 10, 0);

            var scale = Mathf.Lerp(0, 1, arrowDistance / MIN_ARROW_DISTANCE);
            _arrow.transform.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// Only records the letter and clears the pick flag. The win or fail sequence is left to
        /// the caller's coroutines.
        /// </summary>
        private void OnLetterDroppedOnQuestion(ABCGameLetter letter)
        {
            _droppedLetter = letter;
            AnyLetterPicked = false;
        }

        /// <summary>
        /// Stops the running pick cascades and tells every word symbol and every other bottom
        /// symbol that the letter was released, then hides the drag arrow.
        /// </summary>
        private void OnLetterReleased(ABCGameLetter releasedLetter)
        {
            if (_bottomLettersPickCoroutine != null)
            {

                StopCoroutine(_bottomLettersPickCoroutine);
            }

            if (_topLettersPickCoroutine != null)
            {
                StopCoroutine(_topLettersPickCoroutine);
                _topLettersPickCoroutine = null;
            }

            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                _currentWordSymbols[i].OnPlayerReleasedOtherLetter();
            }

            for (var i = 0; i < _pickableSymbols.Count; i++)
            {
                if (_pickableSymbols[i] != releasedLetter)
                {
                    _pickableSymbols[i].OnPlayerReleasedOtherLetter();
                }
            }

            _arrow.gameObject.SetActive(false);
            AnyLetterPicked = false;
        }

        /// <summary>
        /// Before starting new cascades, stops any that are still running, so that two cascades
        /// never animate the same symbols. A drag pick also disables every other letter, so only
        /// the held letter stays interactive.
        /// </summary>
        private void OnLetterPicked(ABCGameLetter pickedLetter, bool wasDragInteraction = true)
        {
            if (wasDragInteraction)
            {
                SetInteractable(false, pickedLetter);
            }

            if (_bottomLettersPickCoroutine != null)
            {
                StopCoroutine(_bottomLettersPickCoroutine);
            }

            if (_topLettersPickCoroutine != null)
            {
                StopCoroutine(_topLettersPickCoroutine);
                _topLettersPickCoroutine = null;
            }
            _question.LookToPosition(pickedLetter.transform.position);
            // Each field holds one of the two cascades, so that `OnLetterReleased`, `PlayFail` and
            // the next pick can stop them.
            _bottomLettersPickCoroutine = StartCoroutine(PlayLetterPickedAnimationForWordLetters());
            _topLettersPickCoroutine = StartCoroutine(PlayLetterPickedAnimationForBottomLetters(pickedLetter));
            AnyLetterPicked = true;
        }

        /// <summary>
        /// The question sign reacts first, and the other word symbols follow at 0.05 s intervals.
        /// The cast requires a question sign in `_currentWordSymbols`.
        /// </summary>
        private IEnumerator PlayLetterPickedAnimationForWordLetters()
        {
            var question = (ABCGameQuestion)_currentWordSymbols.Find(item => item is ABCGameQuestion);
            question.OnPlayerPickedLetter();

            for (var i = 0; i < _currentWordSymbols.Count; i++)
            {
                if (_currentWordSymbols[i] != question)
                {
                    _currentWordSymbols[i].OnPlayerPickedLetter();
                    yield return new WaitForSeconds(0.05f);
                }
            }

            yield return true;
        }

        private IEnumerator PlayLetterPickedAnimationForBottomLetters(ABCGameLetter pickedLetter)
        {
            for (var i = 0; i < _pickableSymbols.Count; i++)
            {
                if (_pickableSymbols[i] != pickedLetter)
                {
                    _pickableSymbols[i].OnPlayerPickedLetter();
                    yield return new WaitForSeconds(0.05f);
                }
            }

            yield return true;
        }

        /// <summary>
        /// Instantiates one symbol per character into `placeholder` and returns an array that has
        /// null at spaces and '?' slots. `wordWidth` starts as the width of the first line and is
        /// widened only if the last line measured is wider. Letters advance by `letterWidth` on x
        /// and by -0.1 on z, so each later letter is drawn in front of the earlier ones.
        /// </summary>
        private ABCGameLetter[] CreateLetters(char[] letters, Transform placeholder, float letterWidth, out float wordWidth)
        {
            var symbols = new ABCGameLetter[letters.Length];
            var nextPosition = placeholder.position;

            var correctedLetters = new char[letters.Length];
            Array.Copy(letters, correctedLetters, correctedLetters.Length);

            // First pass: characters without a prefab become spaces in the copy, so the width
            // measurements treat them as line breaks.
            for (int i = 0; i < correctedLetters.Length; i++)
            {
                var character = correctedLetters[i];
                var letterFound = Array.Find(_allLettersPrefabs, item => item.CharSymbol == character);
                if (letterFound == null && character != '?' && character != ' ')
                {
                    Debug.LogWarning("unsuported character " + character + "replaced with space");
                    correctedLetters[i] = ' ';
                }
            }

            var currentLineWidth = GetLettersWidth(correctedLetters, letterWidth, 0);
            wordWidth = currentLineWidth;
            bool someLettersShifted = false;

            for (var i = 0; i < correctedLetters.Length; i++)
            {
                var character = correctedLetters[i];
                var prefabLetter = Array.Find(_allLettersPrefabs, item => item.CharSymbol == character);
                if (prefabLetter == null && character != '?' && character != ' ')
                {
                    Debug.LogWarning("unsuported character " + character + "replaced with space");
                    character = ' ';
                }

                // A space starts a new line one `topLetterHeight` lower, centered against the
                // first line's width. Example: for "AB CDE" at width 50, the first line is 100
                // wide and the next is 150, so the new line starts 25 units left of the start x.
                if (character == ' ')
                {
                    someLettersShifted = true;
                    nextPosition.x = _wordLetterPlaceholderStartPosition.x;
                    nextPosition.y -= topLetterHeight;
                    var nextLineWidth = GetLettersWidth(correctedLetters, letterWidth, i + 1);
                    nextPosition.x += (wordWidth - nextLineWidth) / 2;
                    currentLineWidth = nextLineWidth;
                    continue;
                }

                if (character != '?')
                {
                    if (prefabLetter != null)
                    {
                        var letter = Instantiate(prefabLetter);
                        letter.transform.position = nextPosition;
                        letter.transform.parent = placeholder;
                        nextPosition.x += letterWidth;
                        nextPosition.z -= 0.1f;
                        symbols[i] = letter;
                    }
                    else
                    {
                        Debug.LogError("Symbol for character " + correctedLetters[i] + " was not found");
                    }
                }
                else
                {
                    var question = Instantiate(_questionSignPrefab);
                    question.transform.position = nextPosition;
                    // The sign is pushed 20 units toward the camera so that it draws over the
                    // letters.
                    question.transform.Translate(0, 0, -20);
                    question.transform.parent = placeholder;
                    nextPosition.x += letterWidth;
                    _currentWordSymbols.Add(question);
                    _question = question;
                    _letterDestroyParticles = _question.DestroyLetterParticles;
                }
            }

            if (currentLineWidth > wordWidth)
            {
                wordWidth = currentLineWidth;
            }

            // Text broken over several lines grows downward, so the whole block is raised by 7
            // units.
            if (someLettersShifted)
            {
                placeholder.Translate(0f, 7, 0f);
            }

            return symbols;
        }

        /// <summary>
        /// Sums `letterWidth` for each character from `startIndex` up to the next space, counting
        /// '?' as well. Example: "CAT" at width 50 gives 150. A `startIndex` past the end gives 0.
        /// </summary>
        private float GetLettersWidth(char[] letters, float letterWidth, int startIndex)
        {
            var width = 0f;
            for (var i = startIndex; i < letters.Length; i++)
            {
                if (letters[i] == ' ')
                {
                    break;
                }

                width += letterWidth;
            }

            return width;
        }

        /// <summary>
        /// Removes the wrapper handlers attached in `CreateAvailableLetters` from the previous
        /// round's wrappers, if there are any, and empties both symbol lists before the new rows
        /// are added.
        /// </summary>
        private void ResetObjects()
        {
            if (_interactableLetters != null)
            {
                for (var i = 0; i < _interactableLetters.Length; i++)
                {
                    _interactableLetters[i].LetterPicked -= OnLetterPicked;
                    _interactableLetters[i].LetterDragged -= OnLetterDragged;
                    _interactableLetters[i].LetterClicked -= OnLetterClicked;
                }
            }
            _currentWordSymbols.Clear();
            _pickableSymbols.Clear();
        }

        #endregion
        #region Background Logic
        /// <summary>
        /// Moves the left and right background parts to the world x of the screen's left and right
        /// edges. The depth passed to ScreenToWorldPoint is the camera-to-middle-part z distance.
        /// The remaining width, minus the two side meshes, is filled with a tiled middle mesh. If
        /// the side parts alone are wider than the screen, it logs a warning and leaves the middle
        /// part unchanged.
        /// </summary>
        public void PlaceBackground(Camera gameCamera)
        {
            Camera camera = gameCamera;
            float screenStartX = 0;
            float screenY = 0;
            float backgroundLeftStartX = camera.ScreenToWorldPoint(new Vector3(screenStartX, screenY, (gameCamera.transform.position.z - _backgroundMiddle.transform.position.z))).x;

            camera = gameCamera;
            float screenEndX = Screen.width;
            screenY = 0;
            float backgroundRightEndX = camera.ScreenToWorldPoint(new Vector3(screenEndX, screenY, (gameCamera.transform.position.z - _backgroundMiddle.transform.position.z))).x;

            Vector3 backgroundLeftPosition = _backgroudLeft.transform.position;
            backgroundLeftPosition.x = backgroundLeftStartX;
            _backgroudLeft.transform.position = backgroundLeftPosition;

            backgroundLeftPosition = _backgroundRight.transform.position;
            backgroundLeftPosition.x = backgroundRightEndX;
            _backgroundRight.transform.position = backgroundLeftPosition;

            float widthOccupiedByTwoBackgrounds = backgroundRightEndX - backgroundLeftStartX;
            float widthNeeded = widthOccupiedByTwoBackgrounds - _backgroudLeft.sharedMesh.bounds.size.x - _backgroundRight.sharedMesh.bounds.size.x;

            if (widthNeeded < 0)
            {
                Debug.LogWarning("screen width" + Screen.width + "is less than expected");
                return;
            }

            Mesh middleMesh = CreateMeshForTiledMiddleBackgroundPart(_backgroundMiddle.sharedMesh, widthNeeded, 1, 2);

            _backgroundMiddle.mesh = middleMesh;

            MeshRenderer renderer = _backgroundMiddle.GetComponent<MeshRenderer>();
            // Shifts the middle part, in its own local space, by the offset between its pivot and
            // the center of its render bounds, so the generated strip centers on the original
            // pivot.
            _backgroundMiddle.transform.Translate((_backgroundMiddle.transform.position - renderer.bounds.center));

        }

        /// <summary>
        /// Builds a strip of `widthNeeded` from copies of the template mesh laid side by side on x,
        /// each stretched by the same factor. If less than one copy is needed, a single copy is
        /// squeezed to that fraction. Otherwise the integer division gives 1, so the factor is the
        /// fraction divided by the copy count. Example: 2.5 widths gives 2 copies at 1.25 each. The
        /// factor is then raised by 1%, so the strip spans 1.01 × `widthNeeded`.
        /// </summary>
        private Mesh CreateMeshForTiledMiddleBackgroundPart(Mesh mesh, float widthNeeded, int topRightVertexIndex, int bottomRightVertexIndex)
        {
            float repetitionFraction = widthNeeded / mesh.bounds.size.x;
            int repetitions = (int)repetitionFraction;

            float scaleX;

            if (repetitions < 1)
            {
                repetitions = 1;
                scaleX = repetitionFraction;
            }
            else
            {
                scaleX = ((int)repetitionFraction / repetitions) + (Mathf.Abs(repetitionFraction - repetitions) / repetitions);
            }
            var templateVertices = mesh.vertices;
            Vector3[] newVertices = new Vector3[templateVertices.Length];
            Vector2[] newUVs = new Vector2[newVertices.Length];
            int[] newTriangles = new int[mesh.triangles.Length];
            scaleX += scaleX * 0.01f;
            float scaledWidth = mesh.bounds.size.x * scaleX;
            CombineInstance[] combine = new CombineInstance[repetitions];

            for (int i = 0; i < repetitions; i++)
            {
                for (int j = 0; j < templateVertices.Length; j++)
                {
                    newVertices[j] = templateVertices[j];
                    newVertices[j].x *= scaleX;
                    // Each copy is offset by whole stretched widths, so copies meet end to end.
                    newVertices[j].x += scaledWidth * i;
                    newUVs[j] = mesh.uv[j];
                }

                for (int j = 0; j < mesh.triangles.Length; j++)
                {
                    newTriangles[j] = mesh.triangles[j];
                }

                Mesh newMesh = new Mesh
                {
                    vertices = newVertices,
                    triangles = newTriangles,
                    uv = newUVs
                };
                newMesh.RecalculateBounds();
                combine[i].mesh = newMesh;
            }

            Mesh combinedMesh = new Mesh();
            // Merges all copies into one submesh. Passing false for matrices means the transforms
            // in the CombineInstance entries are ignored, and the vertex offsets above position
            // the copies.
            combinedMesh.CombineMeshes(combine, true, false);
            combinedMesh.RecalculateBounds();
            return combinedMesh;
        }
        #endregion
        /// <summary>
        /// Removes the audio channel that `Init` created.
        /// </summary>
        public void ClearObjects()
        {
            App.Instance.AudioManager.RemoveCustomChannel(AUDIO_CHANNEL_LETTER);
        }
    }
}

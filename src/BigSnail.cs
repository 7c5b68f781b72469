/*
 * Drives a big snail through its animator. A caller first sets the current task object with
 * SetNewTask. Coroutines then show a copy of that object in a balloon and play its word clip, open
 * and close the door, let a small snail in with a win or fail outcome, and fly it back out. Most
 * steps set a trigger and yield the wait that SetTriggerAndWait returns, so callers can chain them
 * inside a coroutine. Inner snails come from a round-robin queue built on first use, and the
 * position of the last one enabled is kept for callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dramevio.PreSchool;
using Preschool.Utils.EndlessEnumerator;

public class BigSnail : BaseSnail
{
    /// <summary>
    /// Parent under which ShowTaskSprite places a copy of the current task object; any children it
    /// already holds are destroyed on each call.
    /// </summary>
    [SerializeField] private Transform _balloonTransform;
    [SerializeField] private Transform _pointInDoor;
    [SerializeField] private Transform _pointForFlyInDoor;
    /// <summary>
    /// ReturnSnail passes its local position to GoToStartPosition, while AdditionalPoint exposes
    /// its world position.
    /// </summary>
    [SerializeField] private Transform _pointForFlyToStart;
    /// <summary>
    /// Active only while the door is open; OpenDoor and CloseDoor toggle it together with
    /// _isDoorOpened.
    /// </summary>
    [SerializeField] private GameObject _doorTappable;
    /// <summary>
    /// The order here sets the round-robin order of GetNextInsideSnail, and the list must hold at
    /// least one entry before EnableNextInnerSanil is called.
    /// </summary>
    [SerializeField] private List<GameObject> _insideSnails;

    /// <summary>
    /// Built from _insideSnails on the first GetNextInsideSnail call, so later edits to the list
    /// are not seen.
    /// </summary>
    private Queue<GameObject> _insideSnailsQueue;
    /// <summary>
    /// Must be set through SetNewTask before RepeatTask, ShowBalloonAndSay or ShowTaskSprite runs,
    /// since all three read it.
    /// </summary>
    private InteractiveObject _lastSelectedObject;
    private bool _isInsideSnailsQueueInit;
    private bool _isDoorOpened;

    /// <summary>
    /// These names must match the trigger parameters of the snail's animator controller.
    /// </summary>
    private const string INTRO_KEY = "intro";
    private const string SHOW_BALLON_KEY = "show_balloon";
    private const string HIDE_BALLON_KEY = "hide_balloon";
    private const string TAP_KEY = "tap";
    private const string HIDE_OUT_KEY = "hide_out";
    private const string WIN_KEY = "win";
    private const string FAIL_KEY = "fail";
    private const string START_SAY_KEY = "start_saying";
    private const string END_SAY_KEY = "end_saying";
    private const string OPEN_DOOR_KEY = "open_door";
    private const string CLOSE_DOOR_KEY = "close_door";
    private const string DROP_TO_LIFT_KEY = "drop_to_lift";
    private const string LOOK_FLIGHT_KEY = "look_flight";
    private const string END_LOOK_AD_FLIGHT_KEY = "end_look_ad_flight";
    private const string START_LISTEN_KEY = "start_listen";
    private const string STOP_LISTEN_KEY = "stop_listen";
    private const string HINT_BLINK_KEY = "hint_blink";
    /// <summary>
    /// Bool parameters passed to SetTriggerAndWait together with a trigger; the balloon steps use
    /// their own bool, separate from the body animations.
    /// </summary>
    private const string LOCKING_BOOL = "Locking";
    private const string LOCKING_FOR_BALLOON_BOOL = "LockingForBalloon";
    /// <summary>
    /// Fired on an inner snail that is already active, so it replays instead of being activated
    /// again.
    /// </summary>
    private const string INNER_SNAIL_REUSE = "reuse";

    /// <summary>
    /// Resource paths that the private sound helpers below hand to BaseSnail.PlaySound.
    /// </summary>
    private const string INTRO_SOUND = "sfx/snails_intro";
    private const string OUTRO_SOUND = "sfx/snail_outro";
    private const string OPEN_DOOR_SOUND = "sfx/snail_door_open";
    private const string LIFT_SOUND = "sfx/snail_lift";
    private const string SUCCESS_SOUND = "sfx/snail_success";
    private const string FAIL_SOUND = "sfx/snails_fail";
    private const string BALLOON_SOUND = "sfx/snails_balloon";

    /// <summary>
    /// Stays at the origin until EnableNextInnerSanil enables a snail.
    /// </summary>
    private Vector3 _lastEnabledWinFacePos = Vector3.zero;


    public Vector3 LastEnabledWinFacePos { get { return _lastEnabledWinFacePos; } }
    public Vector3 PointForFlyInDoor { get { return _pointForFlyInDoor.localPosition; } }
    public Vector3 AdditionalPoint { get { return _pointForFlyToStart.position; } }
    public Transform PointInDoor { get { return _pointInDoor; } }
    /// <summary>
    /// Looks the component up on each access rather than caching it.
    /// </summary>
    public Tappable DoorTappable { get { return _doorTappable.GetComponent<Tappable>(); } }

    /// <summary>
    /// Takes the next inner snail in round-robin order. On its first pass the snail is activated;
    /// on a later pass, while still active, it gets the reuse trigger instead. With snails A, B and
    /// C, calls give A, B, C and then A again through reuse.
    /// </summary>
    public void EnableNextInnerSanil()
    {
        GameObject NextInnerSnail = GetNextInsideSnail();
        // Unity's bool conversion skips a null or destroyed entry and leaves the last recorded
        // position unchanged.
        if (NextInnerSnail)
        {
            if (!NextInnerSnail.activeSelf)
            {
                NextInnerSnail.SetActive(true);
            }
            else
            {
                // Needs an Animator on the inner snail's own object, because GetComponent does not
                // search children.
                Animator snailAnimator = NextInnerSnail.GetComponent<Animator>();
                snailAnimator.SetTrigger(INNER_SNAIL_REUSE);
            }
            // World position, recorded after activation, so callers see where the just-enabled
            // snail stands.
            _lastEnabledWinFacePos = NextInnerSnail.transform.position;
        }
    }

    public void SetNewTask(InteractiveObject newObject) {
        _lastSelectedObject = newObject;
    }

    public void OpenDoor()
    {
        // The guard keeps repeated calls from refiring the open trigger while the door is already
        // open; CloseDoor mirrors it.
        if (!_isDoorOpened)
        {
            _doorTappable.SetActive(true);
            _isDoorOpened = true;
            _animator.SetTrigger(OPEN_DOOR_KEY);
        }
    }

    public void CloseDoor()
    {
        if (_isDoorOpened)
        {
            _doorTappable.SetActive(false);
            _isDoorOpened = false;
            _animator.SetTrigger(CLOSE_DOOR_KEY);
        }
    }

    public IEnumerator PlayIndtroWithDelay()
    {
        yield return _animator.SetTriggerAndWait(INTRO_KEY, LOCKING_BOOL);
    }

    public void HintBlink()
    {
        _animator.SetTrigger(HINT_BLINK_KEY);
    }

    public void StartListen()
    {
        _animator.SetTrigger(START_LISTEN_KEY);
    }

    public void StopListen()
    {
        _animator.SetTrigger(STOP_LISTEN_KEY);
    }

    public void LookToFlight()
    {
        _animator.SetTrigger(LOOK_FLIGHT_KEY);
    }

    /// <summary>
    /// Plays the tap animation to its end, then speaks the task word. start_saying fires, the clip
    /// plays on the custom channel, and end_saying fires after the clip's length. With a 1.4 s
    /// clip, the snail holds its saying state for 1.4 s.
    /// </summary>
    public IEnumerator RepeatTask()
    {
        yield return _animator.SetTriggerAndWait(TAP_KEY, LOCKING_BOOL);
        AudioClip clip = SnailsController.LoadAudioClip(_lastSelectedObject.WordSound);
        float clipLenght = clip.length;
        _animator.SetTrigger(START_SAY_KEY);
        SayTask(clip);
        yield return new WaitForSeconds(clipLenght);
        _animator.SetTrigger(END_SAY_KEY);
    }

    /// <summary>
    /// Runs the same speaking sequence as RepeatTask, but first puts the task object in the balloon
    /// and waits on the balloon animation instead of the tap. The clip is loaded up front, so its
    /// length is known before any waiting.
    /// </summary>
    public IEnumerator ShowBalloonAndSay()
    {
        AudioClip clip = SnailsController.LoadAudioClip(_lastSelectedObject.WordSound);
        float clipLenght = clip.length;
        ShowTaskSprite();
        yield return _animator.SetTriggerAndWait(SHOW_BALLON_KEY, LOCKING_FOR_BALLOON_BOOL);
        _animator.SetTrigger(START_SAY_KEY);
        SayTask(clip);
        yield return new WaitForSeconds(clipLenght);
        _animator.SetTrigger(END_SAY_KEY);
    }

    /// <summary>
    /// Replaces the balloon contents with a fresh copy of the task object, placed at the balloon's
    /// local origin with identity rotation and unit scale.
    /// </summary>
    private void ShowTaskSprite()
    {
        if (_balloonTransform.childCount > 0)
        {
            // Indexing works here because Destroy is deferred to the end of the frame, so
            // childCount and child indices stay fixed during the loop.
            for (int i = 0; i < _balloonTransform.childCount; i++)
            {
                GameObject.Destroy(_balloonTransform.GetChild(i).gameObject);
            }
        }
        Transform shapeTransform = GameObject.Instantiate(_lastSelectedObject.GameObject).transform;
        shapeTransform.parent = _balloonTransform;
        shapeTransform.localPosition = Vector3.zero;
        shapeTransform.localRotation = Quaternion.identity;
        shapeTransform.localScale = Vector3.one;
        // Activated explicitly so the copy shows even when the source object is inactive.
        shapeTransform.gameObject.SetActive(true);
        // Sorting order 1 goes to the first SpriteRenderer found, the root included; objects
        // without one are left as they are.
        SpriteRenderer spriteRenderer = shapeTransform.GetComponentInChildren<SpriteRenderer>();
        if (spriteRenderer)
        {
            spriteRenderer.sortingOrder = 1;
        }
    }

    public IEnumerator LetInSmallSnail(bool result)
    {
        // The outcome trigger is set before drop_to_lift, so it is already pending when the drop
        // animation is waited on.
        _animator.SetTrigger(result == false ? FAIL_KEY : WIN_KEY);
        yield return _animator.SetTriggerAndWait(DROP_TO_LIFT_KEY, LOCKING_BOOL);
    }

    /// <summary>
    /// Moves the small snail at the door point 500 units up instead of deactivating it; does
    /// nothing if none is found.
    /// </summary>
    private void DisableInnerSnail() {
        SmallSnail currentSnail = _pointInDoor.GetComponentInChildren<SmallSnail>();
        if (currentSnail)
        {
            currentSnail.transform.position += Vector3.up * 500;
        }
    }

    /// <summary>
    /// Flies the small snail found under the door point back toward the start point; if there is
    /// none, it just yields one frame.
    /// </summary>
    public IEnumerator ReturnSnail()
    {
        SmallSnail currentSnail = _pointInDoor.GetComponentInChildren<SmallSnail>();
        if (currentSnail)
        {
            currentSnail.StartFly();
            yield return currentSnail.GoToStartPosition(_pointForFlyToStart.localPosition, true);
            currentSnail.EndFly();
        }
        else
        {
            yield return null;
        }
    }

    public IEnumerator HideOut()
    {
        yield return _animator.SetTriggerAndWait(HIDE_OUT_KEY, LOCKING_BOOL);
    }

    /// <summary>
    /// Lets the small snail under the door point reappear at its start place with the given
    /// material; if there is none, it yields one frame.
    /// </summary>
    public IEnumerator ReturnSnailAfterSuccess(Material newMaterial)
    {
        SmallSnail currentSnail = _pointInDoor.GetComponentInChildren<SmallSnail>();
        if (currentSnail)
        {
            yield return currentSnail.ShowInStartPlace(newMaterial);
        }
        else
        {
            yield return null;
        }
    }

    public IEnumerator HideBalloon()
    {
        yield return _animator.SetTriggerAndWait(HIDE_BALLON_KEY, LOCKING_FOR_BALLOON_BOOL);
    }

    public void EndLooking()
    {
        _animator.SetTrigger(END_LOOK_AD_FLIGHT_KEY);
    }

    /// <summary>
    /// Task words go through the "big_snails_mini_games" channel rather than the effect player,
    /// sharing that channel with PlaySuccessWord.
    /// </summary>
    private void SayTask(AudioClip clip) {
        App.Instance.AudioManager.GetCustomChannel("big_snails_mini_games").Play(clip);
    }
    
    private void PlaySuccessWord()
    {
        // Takes the next phrase of the "Success_InScene" set and loads its clip from Resources by
        // sound name.
        FoxPhrasesDictionary.Phrase phrase = FoxPhrasesDictionary.Instance["Success_InScene"].GetNext();
        AudioClip clip = Resources.Load<AudioClip>(phrase.SoundName);
        App.Instance.AudioManager.GetCustomChannel("big_snails_mini_games").Play(clip);
    }

    private void PlaySuccessSound()
    {
        PlaySound(SUCCESS_SOUND);
    }

    private void PlayFailSound()
    {
        PlaySound(FAIL_SOUND);
    }

    private void PlayIntroSound() {
        PlaySound(INTRO_SOUND);
    }

    private void PlayOutroSound()
    {
        PlaySound(OUTRO_SOUND);
    }

    private void PlayLiftSound()
    {
        PlaySound(LIFT_SOUND);
    }

    private void PlayDoorSound()
    {
        PlaySound(OPEN_DOOR_SOUND);
    }

    private void PlayBalloonSound()
    {
        PlaySound(BALLOON_SOUND);
    }

    /// <summary>
    /// Fills the queue on first use, then dequeues the head and puts it back at the tail, so
    /// returned objects cycle endlessly; Dequeue throws when _insideSnails was empty.
    /// </summary>
    private GameObject GetNextInsideSnail()
    {
        if (!_isInsideSnailsQueueInit)
        {
            _insideSnailsQueue = new Queue<GameObject>();
            foreach (var obj in _insideSnails)
            {
                _insideSnailsQueue.Enqueue(obj);
            }
            _isInsideSnailsQueueInit = true;
        }
        GameObject nextGameObj = _insideSnailsQueue.Dequeue();
        _insideSnailsQueue.Enqueue(nextGameObj);
        return nextGameObj;
    }
}

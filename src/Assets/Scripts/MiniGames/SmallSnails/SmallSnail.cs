/*
 * Drives one small snail in the snails mini game. It fires animator triggers for dragging, flying,
 * laughing and listening, flies along a Bezier curve back to its base slot or to any target
 * transform, and plays its attached word on a dedicated audio channel. SnailsController assigns
 * AttachedWord, Material and the base slot right after spawning, then calls these methods from its
 * coroutines. Word playback and the tap animation share _timePrevPlayig: a word is not restarted
 * while it still sounds, and the tap animation runs only while a play is in progress. A debug
 * caption can draw the word title above the snail.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Диалог маленькой улетающей улитки с БУ
/// </summary>
public class SmallSnail : BaseSnail 
{
    #region Private Fields

    //const
    private const float FLY_DURATION = 1f;

    private const string ACTIVE_STATE_BOOL = "active_state";
    private const string SHOW_BOOL = "locking_show";
    private const string SAYING_BOOL = "saying_show";
    private const string DROPING_BOOL = "droping_bool";
    private const string END_SAY_LOCK_BOOL = "end_say_lock";
    private const string HIDE_KEY = "hide";
    private const string SHOW_KEY = "show";
    private const string FLY_START_KEY = "fly_start";
    private const string FLY_DOWN_KEY = "fly_down";
    private const string FLY_END_KEY = "fly_end";
    private const string SAYING_END_KEY = "end_say";
    private const string LAUGH_KEY = "laugh";
    private const string TAP_KEY = "tap";
    private const string LOOK_TO_TASK_KEY = "look_to_task";
    private const string END_LOOK_TASK_KEY = "end_look_task";
    private const string START_DRAG_KEY = "drag_start";
    private const string END_DRAG_KEY = "drag_finish";
    private const string DROP_TO_LIFT_KEY = "drop_to_lift";

    private const string DROP_SOUND = "sfx/snail_drop";
    private const string LAUGH_1_SOUND = "sfx/snail_laugh_1";
    private const string LAUGH_2_SOUND = "sfx/snail_laugh_2";
    private const string SHOW_SOUND = "sfx/snails_small_show";

    /// <summary>
    /// Flight time scales with distance, FLY_DURATION seconds per MAX_DISTANCE units, and is capped
    /// at MAX_FLY_TIME.
    /// </summary>
    private const float MAX_FLY_TIME = 1f;
    private const float MAX_DISTANCE = 15f;
    
    [SerializeField]
    private SkinnedMeshRenderer _renderer;

    //internal vars
    private float _timePrevPlayig;
    /// <summary>
    /// This is the slot the snail returns to; Start takes the initial parent, and
    /// SetParentTransform replaces it.
    /// </summary>
    private Transform _baseParent;

    private InteractiveObject _attachedWord;
    private AudioClip _attachedWordClip;

    //cheats 
    private bool _enableCheat = false;

    #endregion

    #region Properties

    public InteractiveObject AttachedWord
    {
        get { return _attachedWord; }
        set
        {
            _attachedWord = value;
            // Setting the word also loads its clip, so the sound is already available at the first
            // tap.
            _attachedWordClip = SnailsController.LoadAudioClip(value.WordSound);
        }
    }

    public Vector3 StartPos
    {
        get { return _baseParent.position; }
    }

    public Material Material
    {
        get { return _renderer.material; }
        set { _renderer.material = value; }
    }

    #endregion

    #region Methods

    private void Start()
    {
        // When SnailsController spawns the snail, the parent is already the slot passed to
        // SetParentTransform, so this keeps the same transform.
        _baseParent = transform.parent;
    }

    #region Public Methods

    public void ActiveState(bool activate)
    {
        if (activate)
        {
            // The animator bool is only written when its value actually changes.
            if (!_animator.GetBool(ACTIVE_STATE_BOOL))
            {
                _animator.SetBool(ACTIVE_STATE_BOOL, true);
            }
        }
        else
        {
            if (_animator.GetBool(ACTIVE_STATE_BOOL))
            {
                _animator.SetBool(ACTIVE_STATE_BOOL, false);
            }
        }
    }

    public void SetParentTransform(Transform newParent)
    {
        _baseParent = newParent;
    }

    #region Animations

    public void StartDrag()
    {
        _animator.SetTrigger(START_DRAG_KEY);
    }

    public void EndDrag()
    {
        _animator.SetTrigger(END_DRAG_KEY);
    }

    public void StartFly()
    {
        _animator.SetTrigger(FLY_START_KEY);
    }

    public void EndFly()
    {
        _animator.SetTrigger(FLY_END_KEY);
    }

    public IEnumerator WaitingDrop()
    {
        // Passes the fly_end trigger together with the droping bool to SetTriggerAndWait and
        // yields on it; the controller uses this to wait for the landing.
        yield return _animator.SetTriggerAndWait(FLY_END_KEY, DROPING_BOOL);
    }

    public void Laughs()
    {
        _animator.SetTrigger(LAUGH_KEY);
    }

    public void StartListenTask()
    {
        _animator.SetTrigger(LOOK_TO_TASK_KEY);
    }

    public void DropToLift()
    {
        _animator.SetTrigger(DROP_TO_LIFT_KEY);
    }

    public IEnumerator StopListenTask(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        _animator.SetTrigger(END_LOOK_TASK_KEY);
    }

    public IEnumerator ShowInStartPlace(Material newMat)
    {
        // The hide step is yielded on first, so the material swap and re-parenting come after it,
        // and the snail is then shown in its base slot.
        yield return _animator.SetTriggerAndWait(HIDE_KEY, SHOW_BOOL);

        // A null material, as GetNextMaterial returns for an empty queue, keeps the current one.
        if (newMat)
        {
            Material = newMat;
        }

        transform.SetParent(_baseParent);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        yield return _animator.SetTriggerAndWait(SHOW_KEY, SHOW_BOOL);
    }

    public IEnumerator PlaySelfListenAnimation()
    {
        // на случай, если юзеб тыкает значок, когда звук из ресурса еще не загружен
        if (_attachedWordClip == null)
            _attachedWordClip = SnailsController.LoadAudioClip(AttachedWord.WordSound);

        var clipLenght = _attachedWordClip.length;
        // Time left of the last play is the clip length plus its start time minus now. Example: a
        // 2 s clip started at 10 s and checked at 10.5 s leaves 1.5 s and the animation runs;
        // checked at 13 s it is -1, below 0.1665 s, and the method ends.
        var lostTime = clipLenght + _timePrevPlayig - Time.time;
        if (lostTime < 0.0333f*5) // последние 5 кадров
            yield break;
        yield return _animator.SetTriggerAndWait(TAP_KEY, SAYING_BOOL);

        // в момент заведения улитки в кабинку в блокирующем режиме звук не обновлялся.
        // проверяем интервал времени с прошлого воспроизведения еще раз
        lostTime = clipLenght + _timePrevPlayig - Time.time;
        // Recomputed after the tap animation, so the wait covers exactly what is left of the clip.
        yield return new WaitForSeconds(Mathf.Max(lostTime, 0));

        yield return _animator.SetTriggerAndWait(SAYING_END_KEY, END_SAY_LOCK_BOOL);
    }
    
    public void PlayAttachedWordWithoutAnimation()
    {
        // на случай, если юзеб тыкает значок, когда звук из ресурса еще не загружен
        if (_attachedWordClip == null)
            _attachedWordClip = SnailsController.LoadAudioClip(AttachedWord.WordSound);

        var clipLenght = _attachedWordClip.length;
        var lostTime = clipLenght + _timePrevPlayig - Time.time;
        // Plays only after the previous play has ended, so repeated presses never overlap the
        // word. Example: with a 1.2 s clip started at 5 s, a press at 6 s is ignored, while one at
        // 6.3 s plays and restarts the timer.
        if (lostTime < 0)
        {
            _timePrevPlayig = Time.time;
            Say(_attachedWordClip);
        }
    }

    #endregion

    public void Hide()
    {
        _animator.SetTrigger(HIDE_KEY);
    }

    public IEnumerator GoToStartPosition(Vector3 additionPoint, bool fullFly = true)
    {
        yield return GoToPoint(_baseParent, additionPoint, fullFly);
    }

    public IEnumerator GoToPoint(Transform to, Vector3? additionPoint, bool fullFly = true)
    {
        // A temporary mover is added for each flight and destroyed after arrival.
        var mover = gameObject.AddComponent<BezierCurveMove>();
        // Re-parenting first makes transform.parent the target, which is the end point handed to
        // the mover below.
        transform.SetParent(to);
        
        //по дистанциии и скорости игры расчитываем время полета
        var dist = Vector2.Distance(transform.position, to.position);
        var flyTime = Mathf.Min(FLY_DURATION*dist/MAX_DISTANCE, MAX_FLY_TIME);
        mover.SetMoveTime(flyTime);
        
        //анимацию падения запускаем только если прошли половину пути
        if (fullFly)
            StartCoroutine(Waiter(flyTime/2));

        yield return mover.StartMove(transform, transform.position, transform.parent.position, 
            additionPoint != null ? new List<Vector3> {additionPoint.Value} : null);
        
        // Snaps exactly onto the target once the curve ends.
        transform.localPosition = Vector3.zero;
        Destroy(mover);
    }

    /// <summary>
    /// Fires the fly_down trigger after the delay; GoToPoint passes half the flight time.
    /// </summary>
    private IEnumerator Waiter(float sec)
    {
        yield return new WaitForSeconds(sec);
        _animator.SetTrigger(FLY_DOWN_KEY);
    }

    #region Sounds

    private void Say(AudioClip clip)
    {
        // All word playback goes through the one named custom channel of the app's AudioManager.
        App.Instance.AudioManager.GetCustomChannel("small_snails_mini_games").Play(clip);
    }

    private void PlayDropSound()
    {
        PlaySound(DROP_SOUND);
    }

    private void PlayLaughFirstSound()
    {
        PlaySound(LAUGH_1_SOUND);
    }

    private void PlayLaughSecondSound()
    {
        PlaySound(LAUGH_2_SOUND);
    }

    public void PlaShowSound()
    {
        PlaySound(SHOW_SOUND);
    }

    #endregion

    #region Cheats

    public void ToogleCheatCaption(bool newEnabled)
    {
        _enableCheat = newEnabled;
    }

    private void OnGUI()
    {
        if (_enableCheat)
        {
            Vector3 textPosition = Camera.main.WorldToScreenPoint(transform.position);
            // Screen space counts y up from the bottom and GUI space counts it down from the top,
            // so y is flipped and lifted 25 px. Example: a screen height of 1080 and screen y 300
            // give 755.
            textPosition.y = Screen.height - textPosition.y - 25;

            Rect labelRect = new Rect(textPosition, new Vector2(100f, 50f));

            GUIStyle style = new GUIStyle();
            style.normal.textColor = Color.cyan;
            GUI.Label(labelRect, AttachedWord.Title, style);
        }
    }

    #endregion
    #endregion
    #endregion
}

/*
 * Runs the small snails round. It spawns one snail per word into randomly kept slots, pairs each
 * snail with its scene InteractiveObject in _snails, waits for a tap or a drag, and hands the
 * outcome to the big snail. AssignSnails must run before SpawnSnails, because spawning looks up
 * each word in that list by WordID. A drop into the door, by dragging or by tapping the zone after
 * selecting a snail, is judged by comparing WordIDs and is kept for a single read through
 * GetTryIfWas. Materials cycle through a queue, and ShakeSmallSnails reshuffles words and
 * materials between turns.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio.Common.Resources;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// Компонент, отвечающий за всю работу сцены "Маленькие улитки"
    /// </summary>
    public class SnailsController : MonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// This is the snapshot GetTryIfWas returns: whether a drop was judged since the last read,
        /// whether it matched the task, and the big snail's LastEnabledWinFacePos.
        /// </summary>
        public struct TryResult
        {
            public bool WasTry;
            public bool Result;
            public Vector3 Position;
        }

        #endregion

        #region Private Fields

        //const
        private const float DELAY_FOR_SHAKE = 0.2f;
        /// <summary>
        /// Bounds for each snail's random delay before it stops listening, so the snails turn back
        /// one at a time.
        /// </summary>
        private const float DELAY_FOR_START_LISTEN_MIN = 0.7f;
        private const float DELAY_FOR_START_LISTEN_MAX = 1.10f;
        private const float DELAY_FOR_LOL = 2f;

        [SerializeField]
        private BigSnail _bigSnail;
        [SerializeField]
        private GameObject _dragApplyZone;
        [SerializeField]
        private List<Transform> _smallSnailParents;
        [SerializeField]
        private GameObject _snailPrefab;
        [SerializeField]
        private List<Material> _snailsMaterials;
        /// <summary>
        /// Rebuilt in Awake from _snailsMaterials, dequeued when spawning, and refilled with the
        /// material of a correctly placed snail.
        /// </summary>
        [SerializeField]
        private Queue<Material> _snailsMaterialsQueue;
        [SerializeField]
        private CameraStartupMovementSetup _startupCameraSetup;
        [SerializeField]
        private float _minIdleTime = 10;
        [SerializeField]
        private float _maxIdleTime = 15;
        [SerializeField]
        private List<AnchoringPosition> _anchoredGameObject;

        // task
        private List<AlwaysTopDraggable> _draggables = new List<AlwaysTopDraggable>();
        /// <summary>
        /// Maps each snail to the object its answer is judged by; shuffles swap these values
        /// together with AttachedWord, so a snail's shown word and judged object stay the same.
        /// </summary>
        private readonly Dictionary<SmallSnail, InteractiveObject> _snails =
            new Dictionary<SmallSnail, InteractiveObject>();
        private List<InteractiveObject> _objects;
        private InteractiveObject _currentTaskObject;

        /// <summary>
        /// _wasTry and _tryResult hold the last verdict until GetTryIfWas reads and clears it.
        /// </summary>
        private bool _wasTry;
        private bool _tryResult;

        // cheats 
        private bool _cheatsEnabled;

        #endregion

        #region Properties

        public SmallSnail LastClickedSnail { get; private set; }

        public InteractiveObject LastClickedObject { get; private set; }

        #endregion

        #region Unity Lifecycle

        public void Awake()
        {
            if (AppConfig.Instance.Debug)
            {
                AddCheats();
            }
            _snailsMaterialsQueue = new Queue<Material>();
            foreach (Material t in _snailsMaterials)
            {
                _snailsMaterialsQueue.Enqueue(t);
            }

            // Clones of an inactive prefab start inactive, so SpawnSnails can set word, material
            // and slot before SetActive lets the snail's Start run.
            _snailPrefab.SetActive(false);
        }

        public void Start()
        {
            UpdateAnchoredPositions(GetComponentInChildren<Camera>());
        }

        #endregion

        #region Methods

        #region Public Methods

        public void AssignSnails(List<InteractiveObject> objects)
        {
            _objects = objects;
        }

        public void SetNewTask(InteractiveObject newTask)
        {
            _currentTaskObject = newTask;
            _bigSnail.SetNewTask(_currentTaskObject);
        }

        public IEnumerator PlayIndtroWithDelay()
        {
            yield return _bigSnail.PlayIndtroWithDelay();
        }

        public void HintBlink()
        {
            _bigSnail.HintBlink();
        }

        public IEnumerator WaitUserInput()
        {
            // The tappables are every small snail plus the big snail's body and door; drags count
            // only on the spawned draggables.
            var objs = _snails.Keys.Select(snail => (Tappable) snail.Tappable).ToList();
            objs.Add(_bigSnail.Tappable);
            objs.Add(_bigSnail.DoorTappable);
            var waiterDrag = new WaitForDragApply(_draggables.Select(drag => (Draggable) drag));
            var waiterClic = new WaitForTappableClick(objs, playParticle: true);

            // Drag and pointer handlers are attached only while waiting and are removed as soon as
            // either waiter finishes.
            SubscribingDraggables();
            yield return new WaitSome(waiterClic, waiterDrag);
            UnSubscribingDraggables();

            // Dragging is switched off on every snail after each wait, whatever the outcome.
            foreach (AlwaysTopDraggable t in _draggables)
            {
                t.UserInteractionEnabled = false;
            }
            // A finished drag takes priority over a click when both waiters are done.
            if (waiterClic.IsDone && !waiterDrag.IsDone)
            {
                Tappable tp = waiterClic.Current;
                yield return HandlingClick(tp);
            }
            if (waiterDrag.IsDone)
            {
                // Logs "succes", "fail" for a missed drop of a draggable, or "epic fail" when the
                // drag ended with no draggable.
                print(!waiterDrag.Success ? waiterDrag.Current != null ? "fail" : "epic fail" : "succes");
                yield return HandlingDrag(waiterDrag.Success, waiterDrag.Current);
            }
        }

        public IEnumerator WaitCameraSetup()
        {
            yield return _startupCameraSetup.WaitCameraSetup();
        }

        #endregion
        private IEnumerator HandlingDrag(bool success, Draggable draggable)
        {
            // A drag that ended with no draggable, or on one without a SmallSnail, changes
            // nothing.
            SmallSnail smallSnail = draggable != null ? draggable.GetComponent<SmallSnail>() : null;
            if (smallSnail)
            {
                DeactivateSmallSnails();
                LastClickedSnail = smallSnail;
                LastClickedObject = _snails[LastClickedSnail];

                if (!success)
                {
                    // A missed drop flies back without the fly_down trigger, through a control
                    // point at the snail's current x and z and its slot's y.
                    yield return
                        smallSnail.GoToStartPosition(new Vector3(smallSnail.transform.position.x, smallSnail.StartPos.y,
                            smallSnail.transform.position.z), false);
                    float start = Time.time;
                    yield return smallSnail.WaitingDrop();
                    print("Dropping time = " + (Time.time - start));
                    smallSnail.ActiveState(true);
                }
                else
                {
                    // The balloon hides in parallel with the flight instead of before it.
                    StartCoroutine(_bigSnail.HideBalloon());
                    yield return smallSnail.GoToPoint(_bigSnail.PointInDoor, null, false);
                    yield return smallSnail.WaitingDrop();
                    _bigSnail.EndLooking();
                    smallSnail.DropToLift();

                    _bigSnail.CloseDoor();
                    // The drop is correct when the dropped snail's paired object has the task's
                    // WordID.
                    yield return BigSnailReaction(_currentTaskObject.WordID == LastClickedObject.WordID);

                    // Clearing the selection means a later tap on the zone repeats the task
                    // instead of sending a snail.
                    LastClickedSnail = null;
                    LastClickedObject = null;
                }
            }
        }

        private IEnumerator HandlingClick(Tappable tappable)
        {
            // Branches are tried in order: a small snail is selected and speaks, the zone sends
            // the selected snail into the door, and the big snail or the zone with nothing
            // selected repeats the task.
            SmallSnail smallSnail = tappable.GetComponent<SmallSnail>();
            if (smallSnail)
            {
                print("HandlingClick on small snaiol");
                DeactivateSmallSnails();
                smallSnail.ActiveState(true);
                LastClickedSnail = smallSnail;
                LastClickedObject = _snails[LastClickedSnail];
                
                _bigSnail.StartListen();
                // The tap animation runs only while a word play started by
                // PlayAttachedWordWithoutAnimation, which OnPointerDown calls, still has time
                // left.
                yield return smallSnail.PlaySelfListenAnimation();
                _bigSnail.StopListen();
                yield break;
            }
            if (tappable.tag == "drag_apply_zone" && LastClickedSnail != null)
            {
                yield return _bigSnail.HideBalloon();
                _bigSnail.LookToFlight();
                LastClickedSnail.StartFly();
                LastClickedSnail.ActiveState(false);
                // This is a full flight with PointForFlyInDoor as the curve's control point, so
                // fly_down fires halfway.
                yield return LastClickedSnail.GoToPoint(_bigSnail.PointInDoor, _bigSnail.PointForFlyInDoor);
                
                _bigSnail.EndLooking();
                LastClickedSnail.EndFly();

                _bigSnail.CloseDoor();
                yield return BigSnailReaction(_currentTaskObject.WordID == LastClickedObject.WordID);
                LastClickedSnail = null;
                LastClickedObject = null;
                yield break;
            }
            BigSnail bigSnail = tappable.GetComponent<BigSnail>();
            // && binds tighter than ||, so this matches any tap on the big snail, or a tap on the
            // zone with nothing selected.
            if (bigSnail || tappable.tag == "drag_apply_zone" && LastClickedSnail == null)
            {
                DeactivateSmallSnails();
                StartSmallSnailsListen();
                yield return _bigSnail.RepeatTask();
                yield return StopSmallSnailsListen();
            }
        }

        private IEnumerator BigSnailReaction(bool result)
        {
            // The verdict is stored before the big snail reacts, so GetTryIfWas reports it even
            // while the reaction is still playing.
            _wasTry = true;
            _tryResult = result;
            yield return _bigSnail.LetInSmallSnail(result);
            if (!result)
            {
                yield return _bigSnail.ReturnSnail();
                foreach (SmallSnail t in _snails.Keys)
                {
                    if (t != LastClickedSnail)
                    {
                        t.Laughs();
                    }
                }

                yield return new WaitForSeconds(DELAY_FOR_LOL);
                // The balloon comes back only for Attepts 0 or 1; with 2, the check 2 + 1 < 3 is
                // false.
                if (_currentTaskObject.Attepts + 1 < 3)
                    yield return ShowBalloonAndSay();
            }
            else
            {
                // The used material goes to the queue tail before the next one is taken. Example:
                // spawning 3 snails from M1..M4 leaves [M4]; a correct drop of the M2 snail makes
                // [M4, M2] and hands M4 to the big snail.
                _snailsMaterialsQueue.Enqueue(LastClickedSnail.Material);
                yield return _bigSnail.ReturnSnailAfterSuccess(GetNextMaterial());
            }
        }

        public IEnumerator ShowBalloonAndSay()
        {
            StartSmallSnailsListen();
            _bigSnail.OpenDoor();
            yield return _bigSnail.ShowBalloonAndSay();
            yield return StopSmallSnailsListen();
        }

        public TryResult GetTryIfWas()
        {
            // Each verdict is read only once: the flag is cleared, so a second call returns WasTry
            // false until the next drop.
            var result = new TryResult {WasTry = false};
            if (_wasTry)
            {
                _wasTry = false;
                result.WasTry = true;
                result.Result = _tryResult;
                result.Position = _bigSnail.LastEnabledWinFacePos;
                return result;
            }
            return result;
        }

        public float GetIdleHintTime()
        {
            // Every call returns a fresh random delay between _minIdleTime and _maxIdleTime.
            return Random.Range(_minIdleTime, _maxIdleTime);
        }

        public void SpawnSnails(List<InteractiveObject> objectsList)
        {
            int objectsCount = objectsList.Count;
             
            // Random slots are removed from the serialized list itself until one remains per word.
            // Example: 6 slots and 4 words drop 2 random slots.
            while (_smallSnailParents.Count > objectsCount)
            {
                _smallSnailParents.Remove(_smallSnailParents[Random.Range(0, _smallSnailParents.Count)]);
            }

            for (int i = 0; i < objectsCount; i++)
            {
                var parent = _smallSnailParents[i];
                GameObject snailGO = Instantiate(_snailPrefab);
                SmallSnail snail = snailGO.GetComponent<SmallSnail>();

                snail.AttachedWord = objectsList[i];
                snail.Material = GetNextMaterial();
                // The base slot is set before activation, so the snail's Start finds the same
                // parent.
                snail.SetParentTransform(parent);
                snailGO.transform.parent = parent;
                snailGO.transform.localPosition = Vector3.zero;
                snailGO.transform.localRotation = Quaternion.identity;
                snailGO.transform.localScale = Vector3.one;

                var draggable = snailGO.GetComponent<AlwaysTopDraggable>();
                draggable.DragApplyZone = _dragApplyZone;
                // Snails spawn with dragging disabled.
                draggable.UserInteractionEnabled = false;
                _draggables.Add(draggable);

                snailGO.SetActive(true);
                // Pairing uses the object from the AssignSnails list with the same WordID, which
                // can be a different instance from objectsList[i].
                InteractiveObject io =
                    _objects.Find(s => s.WordID == objectsList[i].WordID);

                if (io == null)
                {
                    throw new System.NullReferenceException("Necessary snails minigame element not found");
                }

                _snails.Add(snail, io);
            }

            // Snails are created in objectsList order, so the pairs are shuffled right away.
            ShakeSnailsDictionary();
        }

        public IEnumerator ShakeSmallSnails(InteractiveObject newInteractiveObject)
        {
            if (newInteractiveObject != null)
            {
                // The snail whose value is the current task object, matched by reference, gets the
                // new word and the pool object with the same WordID.
                InteractiveObject taskObj =
                    _objects.Find(s => s.WordID == newInteractiveObject.WordID);
                print(taskObj.WordID);
                SmallSnail taskSnail = null;
                foreach (KeyValuePair<SmallSnail, InteractiveObject> snail in _snails)
                {
                    if (snail.Value == _currentTaskObject)
                        taskSnail = snail.Key;
                }
                if (taskSnail != null)
                {
                    taskSnail.AttachedWord = newInteractiveObject;
                    print(taskSnail.AttachedWord.Title);
                    _snails[taskSnail] = taskObj;
                }
                else
                {
                    Debug.LogError("snail not fgound!");
                }
            }

            var snails = new List<SmallSnail>();
            var materials = new List<Material>();
            foreach (KeyValuePair<SmallSnail, InteractiveObject> snail in _snails)
            {
                snails.Add(snail.Key);
                materials.Add(snail.Key.Material);
            }

            // Materials are drawn without replacement from the snails' own materials, so the set
            // is only permuted among them.
            Coroutine lastSnailCor = null;
            foreach (SmallSnail snail in snails)
            {
                Material mat = materials[Random.Range(0, materials.Count)];
                materials.Remove(mat);

                yield return new WaitForSeconds(DELAY_FOR_SHAKE);
                // Each snail's hide-and-show starts DELAY_FOR_SHAKE after the previous one; only
                // the last one started is waited on.
                lastSnailCor = StartCoroutine(snail.ShowInStartPlace(mat));
            }
            yield return lastSnailCor;
            // Words are shuffled again after the last show has been waited on.
            ShakeSnailsDictionary();
        }

        public IEnumerator HideOutAnimation()
        {
            foreach (SmallSnail snail in _snails.Keys)
            {
                snail.Hide();
            }
            // Small snails get the hide trigger without any wait; only the big snail's hide-out is
            // awaited.
            yield return _bigSnail.HideOut();
        }

        /// <summary>
        /// Метод для загрузки звука из ресурсов 
        /// </summary>
        /// <param name="path">Путь, должен включать в себя расширение</param>
        /// <returns></returns>
        public static AudioClip LoadAudioClip(string path)
        {
            // The clip's name becomes the file name without its extension, so "words/apple.mp3"
            // gives "apple".
            AudioClip audioClip = UnitySingleton<ResourceManager>.Instance.GetResourceValue<AudioClip>(path);
            audioClip.name = Path.GetFileNameWithoutExtension(path);
            return audioClip;
        }

        #endregion

        #region Private Methods

        private void ShakeSnailsDictionary()
        {
            // Keys are copied to an array because writing values into the dictionary during
            // enumeration of its Keys would fail.
            SmallSnail[] snails = _snails.Keys.ToArray();
            for (int i = 0; i < snails.Length-1; i++)
            {
                // Partners come only from later positions, so each position trades with a random
                // later one. Example with A, B, C: A swaps with B or C, then position 1 swaps with
                // position 2.
                SmallSnail swapSnail = snails[Random.Range(i + 1, snails.Length)];
                InteractiveObject obj = _snails[snails[i]];
                _snails[snails[i]] = _snails[swapSnail];
                _snails[swapSnail] = obj;

                // если хотим, чтобы на улитке написалось изначально пришитый к ней текст
                InteractiveObject attachedWord = snails[i].AttachedWord;
                snails[i].AttachedWord = swapSnail.AttachedWord;
                swapSnail.AttachedWord = attachedWord;
            }
        }

        private void DeactivateSmallSnails()
        {
            foreach (SmallSnail snail in _snails.Keys)
            {
                snail.ActiveState(false);
            }
        }

        private Material GetNextMaterial()
        {
            Material m = null;
            // Returns null once the queue is empty.
            if (_snailsMaterialsQueue.Count > 0)
            {
                m = _snailsMaterialsQueue.Dequeue();
            }
            return m;
        }

        private void StartSmallSnailsListen()
        {
            foreach (KeyValuePair<SmallSnail, InteractiveObject> snail in _snails)
            {
                snail.Key.StartListenTask();    
            }
        }

        private IEnumerator StopSmallSnailsListen()
        {
            var times = new float[_snails.Count];
            for (int i = 0; i < times.Length; i++)
            {
                // Example: delays of 0.8, 1.05 and 0.72 s make the final wait 1.05 s, when the
                // last snail turns back.
                times[i] = Random.Range(DELAY_FOR_START_LISTEN_MIN, DELAY_FOR_START_LISTEN_MAX);
            }
            int count = 0;
            foreach (KeyValuePair<SmallSnail, InteractiveObject> snail in _snails)
            {
                StartCoroutine(snail.Key.StopListenTask(times[count]));
                count++;
            }
            yield return new WaitForSeconds(times.Max());
        }

        private void SubscribingDraggables()
        {
            foreach (AlwaysTopDraggable drag in _draggables)
            {
                drag.OnStartDrag += OnStartDrag;
                drag.OnFinishDrag += OnFinishDrag;
                drag.PointerDown += OnPointerDown;
                drag.PointerUp += OnPointerUp;
            }
        }

        private void UnSubscribingDraggables()
        {
            foreach (AlwaysTopDraggable drag in _draggables)
            {
                drag.OnStartDrag -= OnStartDrag;
                drag.OnFinishDrag -= OnFinishDrag;
                drag.PointerDown -= OnPointerDown;
                drag.PointerUp -= OnPointerUp;
            }
        }

        /// <summary>
        /// Pressing a snail plays its word at once and makes it the selection; all snails are
        /// deactivated, and OnPointerUp reactivates the pressed one.
        /// </summary>
        private void OnPointerDown(Draggable drag)
        {
            SmallSnail smallSnail = drag.GetComponent<SmallSnail>();
            smallSnail.PlayAttachedWordWithoutAnimation();
            LastClickedSnail = smallSnail;
            LastClickedObject = _snails[LastClickedSnail];
            DeactivateSmallSnails();
        }

        private void OnPointerUp(Draggable drag)
        {
            SmallSnail smallSnail = drag.GetComponent<SmallSnail>();
            smallSnail.ActiveState(true);
        }

        private void OnStartDrag(Draggable drag)
        {
            drag.GetComponent<SmallSnail>().StartDrag();
        }

        private void OnFinishDrag(Draggable drag)
        {
            drag.GetComponent<SmallSnail>().EndDrag();
        }

        private void UpdateAnchoredPositions(Camera mainCamera)
        {
            // Positions each anchored object against the controller's child camera; an unassigned
            // list is skipped.
            if (_anchoredGameObject != null)
            {
                foreach (AnchoringPosition anchoredPosition in _anchoredGameObject)
                {
                    anchoredPosition.UpdatePosition(mainCamera);
                }
            }
        }

        #region TouchTips

        private void OnDestroy()
        {
            if (AppConfig.Instance.Debug)
            {
                RemoveCheats();
            }
        }

        #region Cheats

        /// <summary>
        /// In debug builds only, F9 toggles word captions above the small snails; the toggle is
        /// registered as "Enable hint" and unregistered in OnDestroy.
        /// </summary>
        private void AddCheats()
        {
            CheatsManager.RegisterToggle("Enable hint", CheatGetter, CheatSetter, KeyCode.F9);
        }

        private bool CheatGetter()
        {
            return _cheatsEnabled;
        }

        private void CheatSetter(bool val)
        {
         
            _cheatsEnabled = val;
            // Switching the cheat updates the caption flag on every spawned snail at once.
            UpdateCheatCaptions(val);
        }

        private void RemoveCheats()
        {
            CheatsManager.Unregister("Enable hint");
        }

        private void UpdateCheatCaptions(bool enabled)
        {
            foreach (SmallSnail preserve in _snails.Keys)
            {
                preserve.ToogleCheatCaption(enabled);
            }
        }

        #endregion
        #endregion

        #endregion
    }
}

/*
 * Runs one lesson stage. Execute stores the objects, scoring parameters and callback, resets and
 * styles the objects, then starts Play as one flattened coroutine. Play goes through camera setup,
 * the intro phrase, the subclass MainCoroutine, the win effects and the tablet summary, then calls
 * Complete, which passes a LessonResult built from best points and collected attempts to the
 * callback. Subclasses score speech through ApplyRecognitionResultToObject and show outcomes
 * through ApplyDoneObjectBhv and ApplyObjectStates. Restart, Cancel and the debug ForceComplete
 * stop the running coroutine handle and clear shared UI, audio and tutorial state.
 */
using Dramevio.Common.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using ResourceManager = Dramevio.Common.Resources.ResourceManager;
using static Dramevio.Core.AppSettings;
using Dramevio.Core;

namespace Dramevio.PreSchool
{
	public abstract class BaseLesson : CoroutinedMechanics
	{
		public const int MAX_ATTEMPTS = 3;
		public const float CAMERA_MOVE_DIRECTION_SEC = 1f;

		/// <summary>
		/// Passed to WaitCustomCameraApply when the object has a CustomCameraTransform; only read
		/// in Play.
		/// </summary>
		[SerializeField]
		[Header("Lesson options")]
		private bool _returnToDefaultCameraIfAppliedCustom;

		[SerializeField]
		[PhoxPhraseSelector]
		protected string _introPhrase;

		[SerializeField]
		[SkipPropertyForClasses(typeof(LessonDragDrop), typeof(LessonSituationDialogue), typeof(LessonMiniGame))]
		protected DoneObjectBhv _successObjectBhv;

		[SerializeField]
		[SkipPropertyForClasses(typeof(LessonDragDrop), typeof(LessonSituationDialogue), typeof(LessonMiniGame))]
		protected DoneObjectBhv _failObjectBhv;

		[SerializeField]
		protected LessonObjectsVisual _startObjectsVisual;

		[SerializeField]
		protected LessonContentType _lessonContentType;

		[SerializeField]
		protected bool _tutorialNeeded;

		[SerializeField]
		protected string _tutorialObjectWordId;

		[SerializeField]
		protected Vector2 _tutorialPointerCanvasSpaceOffset = Vector2.zero;

		/// <summary>
		/// Entries are appended by ApplyRecognitionResultToObject, ApplyDoneObjectBhv and
		/// ForceComplete and handed to LessonResult in GetPreparedResult; no method in this class
		/// clears it, so entries from before a restart stay in the list.
		/// </summary>
		protected readonly List<AttemptData> _attemptData = new List<AttemptData>();
		protected  InteractiveObject[] _objects;
		/// <summary>
		/// Handle from StartWrapedCoroutine; since the wrapper runs nested enumerators inside this
		/// one coroutine, StopCoroutine on it halts Play and the yielded MainCoroutine together.
		/// </summary>
		protected Coroutine _mainCoroutine;
		protected Action<LessonResult> _onComplete;
		protected LessonTutorialBase _tutorial;
		WaitCustomCameraApply _cameraWaiter;
		/// <summary>
		/// Set while the win particles play; Play nulls it after the 4 s wait, so
		/// ResetLessonStateAndElements destroys them only if the stage is reset during that wait.
		/// </summary>
		private GameObject _fireworks;
		protected GameObject _hint;
		protected bool _tutorialActive;
		protected AnimationGroupController _animationGroup;
		protected AppSettings.ASRDifficulty ASRDifficulty;
		protected bool WasCompleteBefore;

		public abstract string IntMode { get; }
		protected abstract IEnumerator MainCoroutine();

		public enum ResultState
		{
			Canceled,
			Complete,
			Replayed
		}

		public enum DoneObjectBhv
		{
			None,
			Hide,
			Desaturate,
			Saturate
		}

		public enum LessonContentType
		{
			Words,
			Phrases,
			Dialog
		}

		public enum LessonObjectsVisual
		{
			Normal,
			Desaturate
		}

		/// <summary>
		/// Copied from LessonParams in Execute and used with ASRDifficulty to turn raw recognition
		/// scores into results.
		/// </summary>
		protected int[] CutoffScores { get; private set; }
		protected int MaxPointsPerWord { get; private set; }
		public bool IsLastLesson { get; set; }
		public virtual bool ShowTablet => true;
		public virtual bool WinOnCancel => false;
		public virtual LeftButtonPanel.State UIState => LeftButtonPanel.State.DEFAULT;

		protected void Awake()
		{
			_animationGroup = GetComponent<AnimationGroupController>();
		}

		/// <summary>
		/// Order matters: _objects and MaxPointsPerWord must be set before PrepareProgressBar reads
		/// them, objects are reset before the start visual is applied, and the tutorial registers
		/// objects only after they are prepared. In debug builds Win/Lose cheat buttons are added
		/// here and removed by Finish or ResetLessonStateAndElements.
		/// </summary>
		public virtual void Execute( InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore )
		{
			if (AppConfig.Instance.Debug )
			{
				CheatsManager.RegisterButton("Win Lesson", () =>
				{
					ForceComplete(true);
					CheatsUi.Instance.Hide();
				}, KeyCode.F1);

				CheatsManager.RegisterButton("Lose Lesson", () =>
				{
					ForceComplete(false);
					CheatsUi.Instance.Hide();
				});
			}
			WasCompleteBefore = wasCompleteBefore;
			_onComplete = onComplete;
			_objects = interactiveObjects;
			foreach( var obj in _objects )
			{
				obj.Init();
			}
			MaxPointsPerWord = lessonScoringParams.pointsPerWord;
			// The start timestamp and the mechanics timer feed GetPreparedResult; Update in
			// CoroutinedMechanics adds frame time while the flag is true.
			_startTimeStamp = Timestamp.Now;

			_calculateMechanicsTime = true;
			_mechanicsActualTime = 0f;

			CutoffScores = lessonScoringParams.cutoffScores;
			ASRDifficulty = AppSettings.Instance.UserSettings.ASRDifficultyLevel;

			PrepareProgressBar();
			LocalUIObjects.Instance.LeftButtonPanel.ChangeState(UIState);
			PrepareObjects();
			ApplyObjectsStartState();

			if (_tutorial != null)
			{
				_tutorial.RegisterObjects();
			}

			_mainCoroutine = StartWrapedCoroutine(Play());
		}

		/// <summary>
		/// Looks only at the first object with this word id and returns false when none matches.
		/// </summary>
		public bool GetSuccessOnWord(string wordID)
		{
			var obj = Array.Find(_objects, item => item.WordID == wordID);
			return obj != null && obj.Success;
		}

		/// <summary>
		/// The word id must match an object: Array.Find returns null otherwise and reading
		/// GameObject throws.
		/// </summary>
		public virtual GameObject GetLessonObjectByWordId( string wordId )
		{
			return Array.Find( _objects, item => item.WordID == wordId ).GameObject;
		}

		protected void SetSuccessOnWord(string wordID, bool success)
		{
			var obj = Array.Find(_objects, item => item.WordID == wordID);
			if (obj != null) obj.Success = success;
		}

		/// <summary>
		/// Keeps the best values seen, so stars of 2 then 1 leave 2.
		/// </summary>
		protected void SetScoreOnWord(string wordID, int stars, int points)
		{
			var obj = Array.Find(_objects, item => item.WordID == wordID);
			if (obj != null)
			{
				obj.BestPoints = Mathf.Max( points, obj.BestPoints );
				obj.BestStars = Mathf.Max( stars, obj.BestStars );
			}
		}

		private void ApplyObjectsStartState()
		{
			switch (_startObjectsVisual)
			{
				case LessonObjectsVisual.Normal:
					break;
				case LessonObjectsVisual.Desaturate:
					foreach (var obj in _objects)
					{
						if (obj.EffectController != null)
						{
							obj.EffectController.DesaturateImmediately();
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Max points are the scored object count times points per word, e.g. 4 objects at 10
		/// points give 40; FadeAndPlay passes restart as true to the tablet.
		/// </summary>
		private void PrepareProgressBar(bool restart = false)
		{
			if (ShowTablet)
			{
				var scoredObjectsCount = GetScoredObjectsCount(_objects);
				var maxPoints = scoredObjectsCount * MaxPointsPerWord;
				LocalUIObjects.Instance.Tablet.InitForStage(maxPoints, restart);
				LocalUIObjects.Instance.Tablet.DropDown();
			}
		}

		protected virtual IEnumerator PlayIntroPhrase()
		{
			if (!string.IsNullOrEmpty(_introPhrase))
				yield return new WaitFoxSay(_introPhrase);
		}

		/// <summary>
		/// Stage hooks bracket the lesson: before-stage actions run first, after-intro actions once
		/// the intro phrase and any custom camera move have finished, and reset actions after the
		/// summary, right before Complete and Finish.
		/// </summary>
		private IEnumerator Play()
		{
			EasyTouch.instance.touchCameras.Add(new ECamera(Camera.main));

			InteractiveObjectsList.Instance.DoBeforeStageActionsIfAvailable(IntMode);

			if (gameObject.GetComponent<CustomCameraTransform>() != null)
				_cameraWaiter = new WaitCustomCameraApply(gameObject, _returnToDefaultCameraIfAppliedCustom);

			//Used to wait default startup animation of camera if any.
			//Wait before start of any custom camera applying animation.
			CameraStartupMovementSetup cameraStartupAnimatorSetup = FindObjectOfType<CameraStartupMovementSetup>();
			if (cameraStartupAnimatorSetup != null)
			{
				yield return cameraStartupAnimatorSetup.WaitCameraSetup();
			}

			if (Camera.main != null)
			{
				Animator cameraAnimator = Camera.main.GetComponent<Animator>();
				if (cameraAnimator != null)
				{
					cameraAnimator.Rebind();
					cameraAnimator.enabled = true;
					// Fires the trigger named after the current screen aspect, waits for the
					// aspect_exit state, then disables the animator again.
					yield return cameraAnimator.SetTriggerAndWait(AppSettings.Instance.ScreenAspect.ToString(), "aspect_exit");
					cameraAnimator.enabled = false;
				}
			}

			yield return StartCoroutine(PlayIntroPhrase());

			if (_cameraWaiter != null)
				yield return _cameraWaiter;

			LessonVisualUtils.StopAnimationGroup(_animationGroup);
			InteractiveObjectsList.Instance.DoAfterIntroActionsIfAvailable(IntMode);

			// Subclass lesson logic; yielding the enumerator lets the coroutine wrapper run it
			// inline.
			yield return MainCoroutine();

			LessonVisualUtils.StopAnimationGroup(_animationGroup);

			SetAllObjectToNoneState();
			// Mechanics time stops here, so the celebration waits below are not counted.
			_calculateMechanicsTime = false;
			yield return new WaitForSeconds(1f);

			// The cartoon mode skips the win particles and their 4 s wait.
			if (IntMode != "cartoon_int_mode")
			{
				_fireworks = UnitySingleton<App>.Instance.ParticlesManager.SpawnWin();
				yield return new WaitForSeconds(4f);
			}

			_fireworks = null;
			LocalUIObjects.Instance.BluredBackground.MakeScreenshot(false);
			LocalUIObjects.Instance.BluredBackground.Show(true);

			if (ShowTablet)
			{
				yield return LocalUIObjects.Instance.Tablet.ShowLevelComplete(WasCompleteBefore);
			}

			if (_cameraWaiter != null) yield return _cameraWaiter.Revert(FindObjectOfType<EasyTouchCameraController>());
			InteractiveObjectsList.Instance.DoOnStageResetActionsIfAvailable(IntMode);

			Complete();
			Finish();
		}

		protected virtual void ApplyRecognitionResultToObject(InteractiveObject obj, float score, int recordTime, out bool success, out int points, out int stars, string lastRecordedFile)
		{
			// Negative record times become 0 before being stored.
			recordTime = Mathf.Clamp(recordTime, 0, int.MaxValue);
			var result = DorneRen.ASRResultUtils.GetASRResult(score, CutoffScores, ASRDifficulty);
			success = PointsCounter.IsSuccessful( result );
			// The attempt number passed is 1-based, since Attepts counts attempts already made.
			points = PointsCounter.ToPoints( result, obj.Attepts + 1, MaxPointsPerWord );
			stars = PointsToStars( points, 3, MaxPointsPerWord );

			// Success is OR-ed, so a later failed attempt never clears an earlier success; the
			// same value is pushed to the first object with this word id.
			obj.Success |= success;
			SetSuccessOnWord( obj.WordID, GetSuccessOnWord( obj.WordID ) | obj.Success );
			_attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, (int) score, result, recordTime, success, lastRecordedFile));

			// Attempts made while a valid tutorial is registered are not counted.
			if (!LessonTutorialHelper.TutorialExistsAndValid(_tutorial))
			{
				obj.Attepts++;
			}

			obj.BestStars = Math.Max(obj.BestStars, stars);
			obj.BestPoints = Math.Max(obj.BestPoints, points);
		}

		/// <summary>
		/// Scales clamped points to stars and rounds up: with 10 points per word and 3 stars, 4
		/// points give ceil(1.2) = 2, 15 points clamp to 10 and give 3, and 0 returns 0 early.
		/// </summary>
		protected static int PointsToStars(int points, int maxStars, int maxPointsPerWord)
		{
			if (points == 0)
			{
				return 0;
			}
			int result = Mathf.CeilToInt((float)Mathf.Clamp(points, 0, maxPointsPerWord) / maxPointsPerWord * maxStars);
			return result;
		}

		/// <summary>
		/// Hands the prepared result to the callback stored in Execute.
		/// </summary>
		protected virtual void Complete()
		{
			LocalUIObjects.Instance.LeftButtonPanel.SilentClosePanel();
			var result = GetPreparedResult();
			_onComplete(result);
		}

		public virtual void Finish()
		{
			if( AppConfig.Instance.Debug )
			{
				CheatsManager.Unregister("Win Lesson");
				CheatsManager.Unregister("Lose Lesson");
			}
		}

		public virtual int GetScoredObjectsCount(InteractiveObject[] objects)
		{
			return objects.Length;
		}

		/// <summary>
		/// Replaces the running coroutine with FadeAndPlay, which resets the stage behind a black
		/// fade and runs Play again.
		/// </summary>
		public virtual void Restart()
		{
			if (_mainCoroutine != null)
			{
				StopCoroutine(_mainCoroutine);
			}
			_mainCoroutine = StartWrapedCoroutine(FadeAndPlay());
		}

		/// <summary>
		/// Stops the lesson without calling the completion callback, runs the stage reset hooks,
		/// raises the tablet and clears transient elements.
		/// </summary>
		public virtual void Cancel()
		{
			if (_mainCoroutine != null)
			{
				StopCoroutine(_mainCoroutine);
			}

			InteractiveObjectsList.Instance.DoOnStageResetActionsIfAvailable(IntMode);

			if( ShowTablet )
				LocalUIObjects.Instance.Tablet.MoveUp();

			ResetLessonStateAndElements();
		}

		private IEnumerator FadeAndPlay()
		{
			LocalUIObjects.Instance.BlackBackground.gameObject.SetActive(true);
			LocalUIObjects.Instance.BlackBackground.FadeIn(0.2f, 1);
			yield return new WaitForSeconds(0.2f);
			// Reset runs before PrepareObjects so overrides can clear what the previous run
			// created before the objects are prepared again.
			ResetLessonStateAndElements();
			InteractiveObjectsList.Instance.DoOnStageResetActionsIfAvailable(IntMode);
			PrepareObjects();
			ApplyObjectsStartState();
			PrepareProgressBar(true);
			_startTimeStamp = Timestamp.Now;

			yield return new WaitForSeconds(0.2f);
			LocalUIObjects.Instance.BlackBackground.FadeOut(0.2f, 0f);
			yield return new WaitForSeconds(0.2f);
			yield return Play();
		}

		/// <summary>
		/// success selects which configured behaviour runs; None or any other value waits a flat
		/// 1.5 s, while an effect behaviour yields nothing when the object has no EffectController.
		/// With addNotSuccessAttempt a failure is also logged as a zero-score attempt.
		/// </summary>
		protected IEnumerator ApplyDoneObjectBhv(InteractiveObject obj, float delay, bool success = true, bool isInstant = false, bool playReactionSound = false, bool addNotSuccessAttempt = false)
		{
			if (playReactionSound)
			{
				if (success) LessonSoundHelper.PlayObjectSuccessSound(obj);
				else LessonSoundHelper.PlayObjectFailSound();
			}
			if (addNotSuccessAttempt && !success)
				_attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 0, DorneRen.ASRResultUtils.GetASRResult(0, CutoffScores, ASRDifficulty), 0, false));
			switch (success ? _successObjectBhv : _failObjectBhv)
			{
				case DoneObjectBhv.Desaturate:
					if (obj.EffectController != null)
					{
						yield return obj.EffectController.cor_DesaturateDoneObject(delay, isInstant);
					}
					break;
				case DoneObjectBhv.Saturate:
					if (obj.EffectController != null)
					{
						yield return obj.EffectController.cor_SaturateDoneObject(delay, isInstant);
					}
					break;
				case DoneObjectBhv.Hide:
					if (obj.EffectController != null)
					{
						yield return obj.EffectController.cor_HideDoneObject(delay, isInstant);
					}
					break;
				case DoneObjectBhv.None:
				default:
					yield return new WaitForSeconds(1.5f);
					break;
			}
		}

		/// <summary>
		/// Plays one appear sound, then walks the active objects with a random 0.02 to 0.04 s gap,
		/// marking pending ones Unknown and done ones by outcome; done states are skipped when
		/// either done behaviour is Hide.
		/// </summary>
		protected IEnumerator ApplyObjectStates(IEnumerable<InteractiveObject> objects)
		{
			UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear");

			foreach (var obj in objects)
			{
				if (!obj.GameObject.activeSelf)
				{
					continue;
				}
				if (!obj.IsDone)
				{
					if (obj.EffectController != null)
					{
						obj.EffectController.SetEffectState(ParticleEffectStates.Unknown);
					}
				}
				else
				{
					if (_successObjectBhv != DoneObjectBhv.Hide && _failObjectBhv != DoneObjectBhv.Hide &&
						obj.EffectController != null && obj.EffectController != null)
					{
						obj.EffectController.SetEffectState(obj.Success ? ParticleEffectStates.SuccessfullyDone : ParticleEffectStates.UnSuccessfullyDone);
					}
				}
				yield return new WaitForSeconds(Random.Range(0.02f, 0.04f));
			}
		}

		/// <summary>
		/// True once done objects reach the array length, so an empty array counts as complete.
		/// </summary>
		public bool IsComplete()
		{
			int doneCount = DoneObjects.Count();
			return doneCount >= _objects.Length;
		}

		public IEnumerable<InteractiveObject> DoneObjects { get { return _objects.Where(obj => obj.IsDone); } }
		public IEnumerable<InteractiveObject> UnDoneObjects { get { return _objects.Where(obj => !obj.IsDone); } }
		/// <summary>
		/// Keeps the first pending entry for each GameObject in array order, so several entries
		/// sharing one scene object appear once; the All check makes this quadratic in the object
		/// count.
		/// </summary>
		public List<InteractiveObject> UnDoneUniqueObjects
		{
			get
			{
				var result = new List<InteractiveObject>();
				foreach (var obj in _objects)
				{
					if (obj.IsDone)
					{
						continue;
					}
					bool exist = result.All(o => o.GameObject != obj.GameObject);
					if(exist)
					{
						result.Add(obj);
					}
				}
				return result;
			}
		}

		protected virtual void PrepareObjects()
		{
			foreach (var obj in _objects)
			{
				obj.ResetObject();
			}
		}

		public void SetAllObjectToNoneState()
		{
			foreach( var obj in _objects )
			{
				if( obj.EffectController != null )
				{
					obj.EffectController.SetEffectState( ParticleEffectStates.None );
				}
			}
		}

		public void RegisterTutorial( LessonTutorialBase tutorial )
		{
			_tutorial = tutorial;
		}

		public virtual InteractiveObject FindLessonObject(GameObject go)
		{
			return _objects.FirstOrDefault(obj => obj.GameObject == go);
		}

		/// <summary>
		/// Max is the object count times points per word, e.g. 5 objects at 10 points give 50, and
		/// actual is the sum of each object's best points.
		/// </summary>
		public LessonResult GetPreparedResult()
		{
			int max = MaxPointsPerWord * _objects.Length;
			int actual = _objects.Sum(cnt => cnt.BestPoints);
			var result = new LessonResult(_startTimeStamp, Timestamp.Now, _mechanicsActualTime, max, actual, ASRDifficulty, _attemptData);
			return result;
		}

		/// <summary>
		/// Clears transient presentation: cheat buttons in debug, tutorial elements, fox speech
		/// balloons, sound and voice channels, pending recognition, win particles, tablet particles
		/// and the tap hint.
		/// </summary>
		protected virtual void ResetLessonStateAndElements()
		{
			if( AppConfig.Instance.Debug )
			{
				CheatsManager.Unregister("Win Lesson");
				CheatsManager.Unregister("Lose Lesson");
			}
			
			LessonTutorialHelper.TryClearTutorialElements(_tutorial);
			FoxController.Instance.DestroySpeechBaloons();
			UnitySingleton<App>.Instance.AudioManager.SoundChannelPool.Stop();
			UnitySingleton<App>.Instance.AudioManager.VoiceChannel.Stop();
			WaitAudioRecognition.ClearCurrentRecognition();

			if( _fireworks != null )
				Destroy(_fireworks);

			if( ShowTablet )
				LocalUIObjects.Instance.Tablet.DestroyParticles();
			if( _hint != null )
				DestroyTapHint();
		}

		protected void CreateTapHint(InteractiveObject obj)
		{
			_hint = LocalUIObjects.Instance.CreateWidget<TapFinger>().gameObject;
			ApplyHintPosition(obj);
		}

		/// <summary>
		/// Needs _hint set and an EffectController on the object: the centre of its total bounds is
		/// projected to canvas space through the main camera and shifted by the tutorial offset.
		/// </summary>
		protected virtual void ApplyHintPosition(InteractiveObject obj)
		{
			var hintTrans = _hint.transform as RectTransform;
			var worldPos = obj.EffectController.TotalBounds.center;
			{
				var canvasPos = Scene.Instance.Canvas.WorldToCanvas(worldPos, Camera.main);

				hintTrans.anchoredPosition = canvasPos + _tutorialPointerCanvasSpaceOffset;
			}
		}

		protected void DestroyTapHint()
		{
			Destroy(_hint);
			_hint = null;
		}

		/// <summary>
		/// Not started while the tutorial is active; after IDLE_TIMEOUT seconds ShowIdleHint runs
		/// once.
		/// </summary>
		protected void StartIdleHintTimer()
		{
			if( _tutorialActive == false )
				_idleCoroutine = StartCoroutine(IdleCoroutine());
		}

		/// <summary>
		/// HideIdleHint is called only when a timer had been started and not yet cancelled, whether
		/// or not the hint was already shown.
		/// </summary>
		protected void StopAndCancelIdleHint()
		{
			if( _idleCoroutine != null )
			{
				StopCoroutine(_idleCoroutine);
				_idleCoroutine = null;
				HideIdleHint();
			}
		}

		protected virtual void ShowIdleHint()
		{
		}

		protected virtual void HideIdleHint() 
		{
		}

		float _idleTimerStartTime;
		Coroutine _idleCoroutine;
		const float IDLE_TIMEOUT = 10f;

		IEnumerator IdleCoroutine()
		{
			yield return new WaitForSeconds(IDLE_TIMEOUT);
			ShowIdleHint();
		}

		/// <summary>
		/// Used by the debug cheats: only pending objects change, getting full or zero best points
		/// and an attempt with score 100 or 0 and record time 1, before the normal Complete and
		/// Finish.
		/// </summary>
		private void ForceComplete( bool win )
		{
			if( _mainCoroutine != null )
			{
				StopCoroutine(_mainCoroutine);
			}
			ResetLessonStateAndElements();
			foreach (var obj in UnDoneObjects)
			{
				obj.Success = win;
				obj.BestPoints = win ? MaxPointsPerWord : 0;
				_attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, win ? 100 : 0, DorneRen.ASRResultUtils.GetASRResult(win ? 100 : 0, CutoffScores, ASRDifficulty), 1, win, string.Empty));
			}
			Complete();
			Finish();
		}
	}
}

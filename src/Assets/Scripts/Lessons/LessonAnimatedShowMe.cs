using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool;
using Dramevio.Utils.Select;
using UnityEngine;

/// <summary>
/// Lesson in which fox shows word and object should be clicked Now used for show-me and show-me listen.
/// </summary>
public class LessonAnimatedShowMe : BaseLesson
{
    /// <summary>
    /// Indexed by the object's attempt count before it is incremented, so a correct click earns 10
    /// on the first try, 8 on the second and 3 on the third; the table covers attempt counts 0 to
    /// 2.
    /// </summary>
    private static readonly int[] HowManyPointsForSuccessFromNthAttempt = {10, 8, 3};
    /// <summary>
    /// When set, the fox asks "WhereIs" before each word and names the wrongly clicked object after
    /// a miss; when clear, a "next" phrase follows each success while undone objects remain.
    /// </summary>
    [SerializeField] private bool _sayShowMe;
    
    /// <summary>
    /// Tapable objects found in the scene
    /// </summary>
    private LessonAnimatedTapableObject[] tapables;

    /// <summary>
    /// Waiter that triggers camera zoom on started object
    /// Will be reseted in ResetLessonStateAndElements to immediately return to default position
    /// </summary>
    private WaitCameraZoomOnObject cameraWaiter;

    #region some options for this lesson

    [Header("Show me options")]
    [SerializeField] private SelectUtils.Policy _selectionPolicy = SelectUtils.Policy.Random;

    #endregion
    
    #region Init functions

    public override string IntMode => "word_listen_click";
    #endregion

    #region Methods

    /// <summary>
    /// Switches every tapable in the scene to its sprite look before the first round, so animators
    /// stay off until a win.
    /// </summary>
    public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
    {
        base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);
        tapables = FindObjectsOfType<LessonAnimatedTapableObject>();
        foreach (LessonAnimatedTapableObject tapableObject in tapables)
        {
            tapableObject.ShowSpriteRepresentation(true);
        }

    }

    /// <summary>
    /// One round per iteration, until the lesson reports completion; the target is drawn only from
    /// undone objects, but every object in _objects stays clickable.
    /// </summary>
    protected override IEnumerator MainCoroutine()
    {
        while (!IsComplete())
        {
            var selectedObject = SelectUtils.Select(UnDoneObjects.ToList(), _selectionPolicy);
            yield return SolveObject(selectedObject, _objects);
        }
    }

    /// <summary>
    /// Plays one prompt-click-feedback round for selectedObject and records its score, attempt
    /// count and attempt data.
    /// </summary>
    public IEnumerator SolveObject(InteractiveObject selectedObject, IEnumerable<InteractiveObject> objectsForClick)
    {
        if (_sayShowMe)
        {
            yield return new WaitFoxSay("WhereIs");
        }
        yield return FoxController.Instance.ShowSpeechBalloon(selectedObject.Title);
        yield return new WaitForAudio(selectedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
        //spawn blink particles around tapable objects
        BlinkObjects(objectsForClick);
        
        //switch to choice state
        yield return SetStateToObjects(objectsForClick, ParticleEffectStates.Unknown);

        //wait for click
        WaitForObjectClick clickWaiter = new WaitForObjectClick(objectsForClick, true);
        yield return clickWaiter;
        // Holds the clicked object only after the waiter has finished.
        InteractiveObject clickedObject = clickWaiter.Current;

        SetAllObjectToNoneState();
        yield return FoxController.Instance.HideSpeechBalloon();

        //retrieve success/fail state
        bool success = (selectedObject == clickedObject);
        //upd success/fail state
        int points = success ? HowManyPointsForSuccessFromNthAttempt[(int) selectedObject.Attepts] : 0;
        // With zero points this still passes the 1 to MaxPointsPerWord range, so a miss gets
        // whatever stars PointsToStars gives for 0.
        int stars = PointsToStars(points, 1, MaxPointsPerWord);

        // OR keeps the word marked as succeeded once any attempt on it has succeeded.
        SetSuccessOnWord(selectedObject.WordID, GetSuccessOnWord(selectedObject.WordID) | success);
        // Incremented after the points lookup, so the next attempt on this object reads the next
        // entry of the points table.
        ++selectedObject.Attepts;
        // Set to this attempt's result, not compared with earlier ones.
        selectedObject.BestPoints = points;
        selectedObject.BestStars = stars;

        //upd responses
        DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(success ? 100 : 0, CutoffScores, ASRDifficulty);
        // A click has no recognition score, so the outcome is logged as 100 or 0 and mapped
        // through the same cutoffs as a spoken answer.
        _attemptData.Add(new AttemptData(selectedObject.WordID, selectedObject.ASRGrammar, success ? 100 : 0, asrRes,
            0, success, string.Empty));

        //cleanup models and show animation and each object to initial state
        if (success)
        {
            //animated object should win
            selectedObject.PlayWinAnimation();
            // The selected object must carry a LessonAnimatedTapableObject, since WinSound is read
            // from it without a null check.
            var animatedObject = selectedObject.GameObject.GetComponent<LessonAnimatedTapableObject>();
            
            //if this object has a win sound then play that, otherwise play regular sound
            if (animatedObject.WinSound != null)
            {
                App.Instance.SoundPlayer.PlaySound(animatedObject.WinSound);
            }
            else
            {
                LessonSoundHelper.PlayObjectSuccessSound(selectedObject);
            }
            
            //then we need to wait for this object animation to stop and play idle + message about success
            var lastClickedObject = clickWaiter.Current.GameObject.GetComponent<LessonAnimatedTapableObject>();
            // On success the clicked object is the selected one; leaving sprite mode enables its
            // animator and animation renderers so the win animation is visible.
            lastClickedObject.ShowSpriteRepresentation(false);
            yield return new WaitForSeconds(lastClickedObject.WinTime);
            lastClickedObject.PlayFinishIdle();
            // Not waited on, so the result animation runs alongside the return to the sprite look
            // and the success phrase.
            StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, 
                selectedObject.EffectController.TotalBounds.center, points, 0, true));
            lastClickedObject.ShowSpriteRepresentation(true);
            yield return new WaitForSeconds(0.4f);
            WaitFoxSay successAudio = WaitFoxSay.CreateStateDependent("Success");
            float delayDoneBhv = 0.3f;
            var effectState = ParticleEffectStates.Accept;
            // The effect change and the done behaviour share the same 0.3 s delay so they start
            // together; the done behaviour is not awaited.
            clickedObject.EffectController.SetEffectStateWithDelay(effectState, delayDoneBhv);
            StartCoroutine(ApplyDoneObjectBhv(clickedObject, delayDoneBhv));
            yield return successAudio;

            // The "next" prompt is skipped after the last object and in the mode that already says
            // "WhereIs" each round.
            if (!_sayShowMe && UnDoneObjects.Any())
            {
                yield return new WaitFoxSay("ShowMeSentence_next_phrase");
            }
        }
        else
        {
            //failure.. we spawn particle and wait sound
            LessonVisualUtils.SpawnParticlesAtBoundsCenter(clickedObject, "pickup_frown2");
            clickedObject.EnableAnimatorAndSetIdleTrigger();
            // The selected object can count as done after this failed attempt; its done behaviour
            // then plays before the fail sound.
            if (selectedObject.IsDone)
            {
                float delayDoneBhv = 0.3f;
                //apply done object behaviour
                yield return ApplyDoneObjectBhv(selectedObject, delayDoneBhv);
            }

            //wait for fail sound
            yield return LessonSoundHelper.WaitObjectFailSound();

            //say the word of the clicked object
            if (_sayShowMe)
            {
                WaitForAudio failAudio = new WaitForAudio(clickedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
                yield return FoxController.Instance.ShowSpeechBalloon(clickedObject.Title);
                yield return failAudio;
                yield return FoxController.Instance.HideSpeechBalloon();
            }
        }

        // Needed again because the success branch leaves the clicked object in the Accept state.
        SetAllObjectToNoneState();
        //hide all particle systems for all objects
        LessonVisualUtils.StopAnimationGroup(_animationGroup);
    }

    /// <summary>
    /// Objects switch one by one with a random 0.02 to 0.04 s gap; inactive objects are skipped
    /// without a gap.
    /// </summary>
    private IEnumerator SetStateToObjects(IEnumerable<InteractiveObject> objects, ParticleEffectStates state)
    {
        //switch to choice state
        App.Instance.SoundPlayer.PlaySound("sfx/object_choice_icons_appear");
        foreach (var obj in objects)
        {
            //skip deactivated or inactive objects
            if (!obj.GameObject.activeSelf)
            {
                continue;
            }

            obj.EffectController.SetEffectState(state);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.02f, 0.04f));
        }
    }

    /// <summary>
    /// Only active objects blink, matching the objects that SetStateToObjects switches.
    /// </summary>
    private void BlinkObjects(IEnumerable<InteractiveObject> _objects)
    {
        var objectsToBlink = new List<ObjectEffectController>();

        foreach (var obj in _objects)
        {
            //skip deactivated or inactive objects
            if (!obj.GameObject.activeSelf)
            {
                continue;
            }

            objectsToBlink.Add(obj.EffectController);
        }

        ObjectEffectController.Blink(objectsToBlink, 3,
            null, 0.8f, 0.3f);
    }
    
    /// <summary>
    /// Tapables are collected again rather than reused from Execute, and each is rebound and put
    /// back into sprite mode.
    /// </summary>
    protected override void ResetLessonStateAndElements()
    {
        base.ResetLessonStateAndElements();
        
        //collect tapables and reset them
        tapables = FindObjectsOfType<LessonAnimatedTapableObject>();

        // Null when no camera zoom has been started, so there is nothing to reset.
        if (cameraWaiter != null)
        {
            cameraWaiter.ResetCameraImmediately();
        }      

        foreach (var anim in tapables)
        {
            anim.Reset();
        }
    }
    #endregion
}

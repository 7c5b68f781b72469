/*
 * Shared base for tutorial steps tied to one lesson type T. It resolves the owner lesson and the
 * target object and tracks whether the step has finished. It also gives subclasses helpers to say
 * a phrase with a speech balloon and to place or remove a tap-finger hint over _obj. Subclasses
 * override only the hooks they need; the other hooks are empty coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Preschool.Utils.EndlessEnumerator;
using Dramevio.Common.Localization;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public abstract class LessonTutorialStep<T> : LessonTutorialStepBase where T : BaseLesson
    {
        protected T _owner;
        protected bool _finished = false;
        protected GameObject _hint;
        protected InteractiveObject _obj;
        [SerializeField]
        /// <summary>
        /// Something from phrases files
        /// </summary>
        protected string _tutorialObjectWordId;
        protected GameObject _tutorialObject = null;
        [SerializeField]
        protected Vector2 _pointerCanvasSpaceOffset = Vector2.zero;

        virtual public void Awake()
        {
            // The owner is looked up on the same GameObject; SetOwner can replace it later.
            _owner = gameObject.GetComponent<T>();
        }

        public override void RegisterObjects()
        {
            // Turns the serialized word id into the target object; until this or SetTargetObject
            // runs, IsValid returns false.
            _tutorialObject = _owner.GetLessonObjectByWordId( _tutorialObjectWordId );
        }

        public override bool IsValid()
        {
            return !_finished && _tutorialObject != null;
        }

        public override IEnumerator PrepareTutorial()
        {
            yield break;
        }

        public override IEnumerator ExecuteTutorial()
        {
            yield break;
        }


        public override IEnumerator BeforeExecuteObject()
        {
            yield break;
        }

        public override IEnumerator BeforeObjectReward()
        {
            yield break;
        }

        public override void FinishTutorial()
        {
            _finished = true;
        }

        public override void ClearTutorialElements()
        {
            DestroyTapHint();
            if (FoxController.Instance.SpeechBalloonIsShown)
            {
                FoxController.Instance.DestroySpeechBaloons();
            }
            // Resetting _finished lets the step become valid and run again.
            _finished = false;
        }

        public override void SetTargetObject(GameObject targetObject)
        {
            _tutorialObject = targetObject;
        }

        public override void SetOwner(BaseLesson lesson)
        {
            // A direct cast, so a lesson of another type throws InvalidCastException.
            _owner = (T)lesson;
        }


        protected IEnumerator WaitForPhraseWithBaloon(string phrase)
        {
            if (!string.IsNullOrEmpty(phrase))
            {
                var phraseSet = FoxPhrasesDictionary.Instance[phrase];
                // The set's next entry is used only for its localization key. The balloon is shown
                // only when that key is non-empty, and it is hidden again after the fox finishes
                // speaking.
                var nextPhrase = phraseSet.GetNext();

                bool showBaloon = !string.IsNullOrEmpty(nextPhrase.LocalizationKey);
                if (showBaloon)
                {
                    yield return FoxController.Instance.ShowSpeechBalloon(LocalizationManager.GetString("talkingPets", nextPhrase.LocalizationKey), null);
                }
                yield return new WaitFoxSay(phrase);
                if (showBaloon)
                {
                    yield return FoxController.Instance.HideSpeechBalloon();
                }
            }
        }

        protected void CreateTapHint()
        {
            _hint = LocalUIObjects.Instance.CreateWidget<TapFinger>().gameObject;
            // _obj must be set first, because the position is taken from its effect bounds.
            ApplyHintPosition();
        }

        protected void ApplyHintPosition()
        {
            var t = _hint.transform as RectTransform;
            var c = _obj.EffectController.TotalBounds.center;
            // The bounds centre is projected through Camera.main onto the scene canvas, then
            // shifted by the serialized offset.
            var pos = Scene.Instance.Canvas.WorldToCanvas(c, Camera.main);
            t.anchoredPosition = pos + _pointerCanvasSpaceOffset;
        }

        protected void DestroyTapHint()
        {
            Destroy( _hint );
            _hint = null;
        }
    }
}

using System;
using Dramevio.PreSchool.Model;
using UnityEngine;
using UnityEngine.Events;

namespace Dramevio.PreSchool
{
    /// <summary>A lesson word bound to its scene object.</summary>
    [Serializable]
    public class InteractiveObject : ICloneable
    {
        [SerializeField] private string _wordId;
        [SerializeField] private GameObject _gameObject;
        [SerializeField] private UnityEvent _beforeAction = new UnityEvent();
        [SerializeField] private UnityEvent _afterAction = new UnityEvent();

        private WordInfo _word;

        public InteractiveObject(string wordId, WordInfo word, GameObject gameObject)
        {
            _wordId = wordId;
            _word = word;
            _gameObject = gameObject;
        }

        public string WordID { get { return _wordId; } }
        public string Title { get { return _word.Title; } }
        public string WordSound { get { return _word.WordSound; } }
        public string WordSuccessSound { get { return _word.WordSuccessSound; } }
        public string ASRGrammar { get { return _word.ASRGrammar; } }
        public string Subtitles { get { return _word.Subtitles; } }
        public WordType WordType { get { return _word.WordType; } }

        public GameObject GameObject
        {
            get { return _gameObject; }
            set { _gameObject = value; }
        }

        public Animator AnimatorComponent { get; private set; }
        public Tappable TappableComponent { get; private set; }
        public ObjectEffectController EffectController { get; private set; }
        public ObjectAnimationOptions Options { get; private set; }
        public DialogBubbleAnchor DialogAnchor { get; private set; }

        public bool Success { get; set; }
        public int BestPoints { get; set; }
        public int BestStars { get; set; }
        public int Attepts { get; set; }
        public int SectorId { get; set; }

        public bool IsDone { get { return Success || Attepts >= BaseLesson.MAX_ATTEMPTS; } }

        public void Init()
        {
            Options = _gameObject.GetComponent<ObjectAnimationOptions>();
            AnimatorComponent = Options != null && Options.AnimatorComponent != null ? Options.AnimatorComponent : _gameObject.GetComponentInChildren<Animator>();
            TappableComponent = _gameObject.GetComponent<Tappable>();
            if (TappableComponent == null)
                TappableComponent = _gameObject.AddComponent<Tappable>();
            EffectController = _gameObject.GetComponent<ObjectEffectController>();
            if (EffectController == null)
                EffectController = _gameObject.AddComponent<ObjectEffectController>();
            DialogAnchor = _gameObject.GetComponentInChildren<DialogBubbleAnchor>();
        }

        public void ResetObject()
        {
            Success = false;
            BestPoints = 0;
            BestStars = 0;
            Attepts = 0;
            if (EffectController != null)
                EffectController.ResetObject();
        }

        public InteractiveObject Clone()
        {
            return (InteractiveObject)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void InvokeBeforeAction()
        {
            _beforeAction.Invoke();
        }

        public void InvokeAfterAction()
        {
            _afterAction.Invoke();
        }

        public float GetWinAnimationTime()
        {
            return Options != null ? Options.WinAnimationTime : 0f;
        }

        public void PlayWinAnimation()
        {
            if (AnimatorComponent == null)
                return;
            AnimatorComponent.enabled = true;
            AnimatorComponent.SetTrigger("win");
        }

        public void EnableAnimator()
        {
            if (AnimatorComponent != null)
                AnimatorComponent.enabled = true;
        }

        public void DisableAnimator()
        {
            if (AnimatorComponent != null)
                AnimatorComponent.enabled = false;
        }

        public void EnableAnimatorAndSetIdleTrigger()
        {
            EnableAnimator();
            if (AnimatorComponent != null)
                AnimatorComponent.SetTrigger("idle");
        }
    }
}

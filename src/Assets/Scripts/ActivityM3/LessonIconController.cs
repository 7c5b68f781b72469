using System;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Model;
using UnityEngine;

public class LessonIconController : LessonSelectorIconBase
{
    public event Action<LessonIconController> OnLessonSelected;

    [SerializeField] private TextMesh _numberText;

    public string IntMode { get; private set; }
    public string LessonID { get; private set; }

    private void Awake()
    {
        GetComponent<Tappable>().OnSubmitAction += OnSelected;
    }

    public void Init(LessonControllersContainer.IconState state, TopicLesson lesson, string number)
    {
        LessonID = lesson.Id;
        IntMode = lesson.IntMode;
        _numberText.text = number;
        InitAnimationForState(state);
    }

    private void OnSelected(Tappable tappable, Gesture gesture)
    {
        if (_state == LessonControllersContainer.IconState.Locked)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/incorrect_action");
            return;
        }
        _animator.SetTrigger("tap");
        App.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
        if (OnLessonSelected != null)
        {
            OnLessonSelected(this);
        }
    }
}

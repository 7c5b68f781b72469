using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Model;
using UnityEngine;

public class LessonControllersContainer : MonoBehaviour
{
    private const float ICONS_OFFSET = 7.5f;

    public enum IconState
    {
        Active,
        Inactive,
        Locked,
        NewUnlocked
    }

    public enum IconType
    {
        LESSON,
        REWARD
    }

    public class IconData
    {
        public IconState State;
        public readonly TopicLesson Lesson;
        public readonly UnlockableReward Reward;

        public IconData(IconState state, TopicLesson lesson)
        {
            State = state;
            Lesson = lesson;
        }

        public IconData(IconState state, UnlockableReward reward)
        {
            State = state;
            Reward = reward;
        }
    }

    [SerializeField] private LessonIconController _lessonIconPrefab;
    [SerializeField] private FunContentIconController _funContentIconPrefab;
    [SerializeField] private FunIconController _rewardIconPrefab;

    private readonly string[] _funContentIntModes = { "cartoon_int_mode", "feeding", "song_int_mode" };
    private readonly List<LessonSelectorIconBase> _icons = new List<LessonSelectorIconBase>();
    private List<IconData> _data = new List<IconData>();
    private float _startX;

    public bool ShowLessonsNumbers { get; set; }
    public bool MultiplePagesLessonSelector { get; set; }

    public int IconsCount
    {
        get { return _icons.Count; }
    }

    public void UpdateLessonIcons(float startX, List<IconData> icons, Action<LessonIconController> onLessonSelected, Action<FunIconController> onRewardSelected = null)
    {
        foreach (var icon in _icons)
        {
            Destroy(icon.gameObject);
        }
        _icons.Clear();
        _data = icons;
        _startX = startX;

        int lessonNumber = 0;
        for (int i = 0; i < icons.Count; i++)
        {
            var data = icons[i];
            LessonSelectorIconBase icon;
            if (data.Lesson != null)
            {
                var prefab = _funContentIntModes.Contains(data.Lesson.IntMode) ? _funContentIconPrefab : _lessonIconPrefab;
                var lessonIcon = Instantiate(prefab, transform);
                lessonIcon.name = "lesson_" + ++lessonNumber;
                lessonIcon.Init(data.State, data.Lesson, ShowLessonsNumbers ? lessonNumber.ToString() : string.Empty);
                lessonIcon.OnLessonSelected += onLessonSelected;
                icon = lessonIcon;
            }
            else
            {
                var rewardIcon = Instantiate(_rewardIconPrefab, transform);
                rewardIcon.name = "reward_" + lessonNumber;
                rewardIcon.Init(data.State, data.Reward);
                rewardIcon.OnRewardSelected += selected => { if (data.State != IconState.Locked && onRewardSelected != null) onRewardSelected(selected); };
                icon = rewardIcon;
            }
            icon.transform.position = new Vector3(startX + ICONS_OFFSET * i, transform.position.y, transform.position.z);
            _icons.Add(icon);
        }
    }

    public int GetIconIndexByLessonID(string lessonId)
    {
        return _data.FindIndex(data => data.Lesson != null && data.Lesson.Id == lessonId);
    }

    public IconType GetIconType(int index)
    {
        return index >= 0 && index < _data.Count && _data[index].Lesson != null ? IconType.LESSON : IconType.REWARD;
    }

    public Vector3 GetIconPositionByIndex(int index)
    {
        return _icons[index].transform.position;
    }

    public Vector3 GetIconForUnlockPosition(int index)
    {
        return GetIconPositionByIndex(index);
    }

    public void HideAllIconsExceptLessonsWithId(string[] lessonIds)
    {
        int shown = 0;
        for (int i = 0; i < _icons.Count; i++)
        {
            bool show = _data[i].Lesson != null && lessonIds.Contains(_data[i].Lesson.Id);
            _icons[i].gameObject.SetActive(show);
            if (show)
            {
                _icons[i].transform.position = new Vector3(_startX + ICONS_OFFSET * shown++, transform.position.y, transform.position.z);
            }
        }
    }

    public void PlayIconWakeUpAnimation(int index)
    {
        if (index >= 0 && index < _icons.Count)
        {
            _icons[index].PlayUnlockAnimation();
        }
    }

    public void SwapIconForUnlock(int index)
    {
        if (index >= 0 && index < _icons.Count)
        {
            _data[index].State = IconState.Active;
            _icons[index].InitAnimationForState(IconState.Active);
        }
    }
}

using System.Collections;
using System.Linq;
using Dramevio.Core;
using Dramevio.PreSchool.Model;
using Preschool.Command;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The lesson: loads its words and resources, instantiates the prefab of its IntMode ("Lessons/&lt;IntMode&gt;") and starts its scenario with the words' objects.</summary>
    public class LessonScene : Scene
    {
        public const string SceneName = "lesson_scene";
        private const string LESSONS_PATH = "Lessons/";

        public class LessonSceneContext
        {
            public string LessonId;
            public string TopicId;
        }

        [SerializeField] private LocalUIObjects _localUIObjects;
        [SerializeField] private bool _isNeedLoading = true;

        public string LessonID { get; private set; }
        public string TopicId { get; private set; }
        public int CheckSignInStatus { get; set; }
        public bool IsNeedLoading { get { return _isNeedLoading; } }
        public string AssetSet { get { return Lesson.AssetSetId; } }
        public string IntMode { get { return Lesson.IntMode; } }

        private TopicLesson Lesson
        {
            get { return App.Instance.MapModel.GetLesson(LessonID); }
        }

        public override void DidLoad(NavigationContext context)
        {
            base.DidLoad(context);
            var lessonContext = (LessonSceneContext)context.Params;
            LessonID = lessonContext.LessonId;
            TopicId = lessonContext.TopicId;
            Canvas.worldCamera = _localUIObjects.UICamera;
            StartCoroutine(Load(lessonContext));
        }

        private IEnumerator Load(LessonSceneContext context)
        {
            App.Instance.WindowManager.CurrentLoadingScreen.Show();
            yield return StartCoroutine(AppDataProvider.LoadScene(this, context));
            if (CheckSignInStatus == 2)
            {
                NavigationService.Navigate("MainMenuScene", "multi_login_error");
                yield break;
            }

            TopicLesson lesson = Lesson;
            // The asset set's own scene ("<AssetSet>_<IntMode>", as the resource manifest keys it) holding the words' objects, else the IntMode's.
            GameObject scene = Instantiate(Resources.Load<GameObject>(LESSONS_PATH + AssetSet + "_" + IntMode) ?? Resources.Load<GameObject>(LESSONS_PATH + lesson.IntMode));
            MapModel model = App.Instance.MapModel;
            InteractiveObject[] objects = model.GetWordsForLesson(LessonID)
                .Select(wordId => new InteractiveObject(wordId, model.WordsList[wordId], scene.transform.Find(model.WordsList[wordId].Title)?.gameObject ?? InteractiveObjectsList.Instance.Elements.Find(e => e.WordID == wordId)?.GameObject ?? new GameObject(model.WordsList[wordId].Title, typeof(BoxCollider), typeof(SpriteRenderer))))
                .ToArray();
            InteractiveObjectsList.Instance.Elements.AddRange(objects);
            var lessonParams = new LessonParams
            {
                ID = lesson.Id,
                intMode = lesson.IntMode,
                IntModeDescription = lesson.IntModeDescription,
                pointsPerWord = lesson.PointsPerWord,
                cutoffScores = lesson.CutoffScores.Split(',').Select(int.Parse).ToArray()
            };

            _localUIObjects.LeftButtonPanel.OnButtonBack += NewScenario.Instance.WinOnCancel ? (System.Action)NewScenario.Instance.ForceComplete : NewScenario.Instance.CancelCurrentLesson;
            _localUIObjects.LeftButtonPanel.OnButtonRestart += NewScenario.Instance.RestartCurrentLesson;
            App.Instance.WindowManager.CurrentLoadingScreen.Hide();
            NewScenario.Instance.Initialize(objects, lessonParams, TopicId);
        }
    }
}

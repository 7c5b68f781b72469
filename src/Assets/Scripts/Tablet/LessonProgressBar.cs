/*
 * Drives a lesson progress bar built on ProgressAccumulator. Initialize places one star marker per
 * star threshold along the bar. Each OnProgressChanged event slides the progress sprite to match
 * Score and fills the first Stars markers. The first instance created registers itself as
 * Instance; later ones still subscribe but only log.
 */
using UnityEngine;
using UnityEngine.UI;

public class LessonProgressBar : ProgressAccumulator
{
    static readonly float PROGRESS_SPRITE_X0 = -310;
    static readonly float PROGRESS_SPRITE_X100 = 310;
    [SerializeField] RectTransform _progressSprite;

    static readonly float STARS_X0 = -279;
    static readonly float STARS_X100 = 279;
    [SerializeField] Star[] _stars;

    public static LessonProgressBar Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Only x changes, and Mathf.Lerp clamps progress to 0..1. For example, progress 0.5 between
    /// -310 and 310 gives x = 0.
    /// </summary>
    private void PlaceWidget(RectTransform widget, float x0, float x100, float progress)
    {
        widget.anchoredPosition = new Vector2(Mathf.Lerp(x0, x100, progress), widget.anchoredPosition.y);
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("Multiple LessonProgressBar instances found on the scene");
        }
        else
        {
            Instance = this;
        }

        OnProgressChanged += () =>
        {
            PlaceWidget(_progressSprite, PROGRESS_SPRITE_X0, PROGRESS_SPRITE_X100, Score);

            for (int i = 0; i < _stars.Length; ++i)
            {
                _stars[i].Full = (i < Stars);
            }
        };
    }

    public void Initialize(int maxProgress, float starThreshold1, float starThreshold2, float starThreshold3)
    {
        base.Initialize(maxProgress, starThreshold1, starThreshold2, starThreshold3);

        for (int i = 0; i < _stars.Length; ++i)
        {
            _stars[i].gameObject.SetActive(true);
            // StarThresholds[i] is the bar fraction for star i, so _stars must not outnumber the
            // thresholds.
            PlaceWidget(_stars[i].rectTransform(), STARS_X0, STARS_X100, StarThresholds[i]);
        }
    }
}

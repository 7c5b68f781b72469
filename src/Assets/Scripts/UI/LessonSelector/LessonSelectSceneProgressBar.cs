/*
 * Drives the lesson-select progress bar. A star is shown at a given point, flown along a curve
 * onto the bar, and then the bar's animator gets the grow trigger. Callers set the start fill and
 * the target fill first, because both are scaled by MAX_FILL and _targetFillValue is what the fill
 * coroutines later move toward. BeginStarGainAnimation also waits out the grow animation, while
 * LastStarGainAnimation returns as soon as grow is triggered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LessonSelectSceneProgressBar : MonoBehaviour
{
    [SerializeField] private Image _fill;
    [SerializeField] private Image _gainFill;
    [SerializeField] private RectTransform _starParent;
    [SerializeField] private Animator _animator;
    [SerializeField] private Animator _starAnimator;

    /// <summary>
    /// Already scaled by MAX_FILL; StartFill and StartGainFill both animate toward this value.
    /// </summary>
    private float _targetFillValue;

    /// <summary>
    /// Seconds waited after the grow trigger, on top of a separate one-second wait.
    /// </summary>
    private const float GAIN_ANIMATION_LENGTH = 2.33f;
    /// <summary>
    /// Scales a 0..1 progress value to a fill amount, so full progress gives 0.918 rather than 1;
    /// for example 0.5 becomes 0.459.
    /// </summary>
    private const float MAX_FILL = 0.918f;

    public void SetStartFill(float value)
    {
        // Both images get the same starting amount, so each later fill grows from the same point.
        value *= MAX_FILL;
        _fill.fillAmount = value;
        _gainFill.fillAmount = value;
    }

    public void SetTargetFill(float value)
    {
        value *= MAX_FILL;
        _targetFillValue = value;
    }

    public IEnumerator BeginStarGainAnimation(Vector3 starPosition)
    {
        _starParent.transform.position = starPosition;
        yield return _starAnimator.SetTriggerAndWait("show", "show_exit");
        _starAnimator.SetTrigger("fly");

        // A new mover component is added to the star holder on each call.
        BezierCurveMove moveCurve = _starParent.gameObject.AddComponent<BezierCurveMove>();
        moveCurve.SetMoveTime(1.0f);
        // A single control point 4 units right of and 2 units below the start bends the flight
        // path; the end point is this bar's own position.
        List<Vector3> controlPoints = new List<Vector3>() { starPosition + new Vector3(4.0f, -2.0f) };
        yield return moveCurve.StartMove(_starParent, starPosition, transform.position, controlPoints, null, null);

        PlayFillAnimation();
        yield return new WaitForSeconds(1.0f);
        // In total the caller resumes 3.33 seconds after the grow trigger.
        yield return new WaitForSeconds(GAIN_ANIMATION_LENGTH);
    }

    public IEnumerator LastStarGainAnimation(Vector3 starPosition)
    {
        _starParent.transform.position = starPosition;
        yield return _starAnimator.SetTriggerAndWait("show", "show_exit");
        _starAnimator.SetTrigger("fly");

        BezierCurveMove moveCurve = _starParent.gameObject.AddComponent<BezierCurveMove>();
        moveCurve.SetMoveTime(1.0f);
        List<Vector3> controlPoints = new List<Vector3>() { starPosition + new Vector3(4.0f, -2.0f) };
        yield return moveCurve.StartMove(_starParent, starPosition, transform.position, controlPoints, null, null);

        PlayFillAnimation();
    }

    public IEnumerator PlayGiftReceiveAnimation()
    {
        yield return _animator.SetTriggerAndWait("getGift", "gift_receive_exit");
    }

    private void PlayFillAnimation()
    {
        _animator.SetTrigger("grow");
    }

    private void StartFill()
    {
        StartCoroutine(FillTo(_fill, _targetFillValue, 0.2f));
    }

    private void StartGainFill()
    {
        StartCoroutine(FillTo(_gainFill, _targetFillValue, 0.2f));
    }

    /// <summary>
    /// Lerp clamps its factor at 1, so the fill reaches the target after time seconds and the loop
    /// ends; if the image is already at or above value, nothing changes. Example: going from 0.2 to
    /// 0.5 over 0.2 s, the fill is 0.35 after 0.1 s.
    /// </summary>
    private IEnumerator FillTo(Image image, float value, float time)
    {
        float startTime = Time.time;
        float startValue = image.fillAmount;
        while (image.fillAmount < value)
        {
            float fill = Mathf.Lerp(startValue, value, (Time.time - startTime) / time);
            image.fillAmount = fill;
            yield return null;
        }
    }

    private void PlayFillSound()
    {
        App.Instance.SoundPlayer.PlaySound("sfx/lesson_selector_fill_bar", false, null);
    }

    private void PlayRewadSound()
    {
        App.Instance.SoundPlayer.PlaySound("sfx/lesson_selector_attention_reward_in_bar", false, null);
    }

    private void PlayGiftExplosionSound()
    {
        App.Instance.SoundPlayer.PlaySound("sfx/lesson_select_lastrewardbar_explosion", false, null);
    }
}

/*
 * Moves this object rightward along an AnimationCurve, fading out every star under _starsParent
 * once the object's x reaches it, and switches a sun/moon animator between its idle and transform
 * states. MoveTo gathers the stars again and sorts them by x on every call, so the move coroutine
 * can stop scanning at the first star still ahead. It also stops any earlier move and any star
 * fades still running on this component before starting the new move.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LessonSelectTimelineController : MonoBehaviour
{
    [SerializeField] private AnimationCurve _moveCurve;
    [SerializeField] private Transform _starsParent;
    [SerializeField] private Animator _sumMoonAnimator;

    private SpriteRenderer[] _allStars;


    public void UpdateByPosition()
    {
        // Copies only x, keeping the stars parent's own y and z.
        _starsParent.transform.position = new Vector3(transform.position.x, _starsParent.transform.position.y, _starsParent.transform.position.z);
    }

    public void MoveTo(float moveTime, float moveDestinationX)
    {
        _allStars = _starsParent.GetComponentsInChildren<SpriteRenderer>();
        // Ascending x order lets DoMoveTo break at the first star still to the right.
        Array.Sort(_allStars, (item1, item2) => { return item1.transform.position.x.CompareTo(item2.transform.position.x); });

        StopAllCoroutines();
        StartCoroutine(DoMoveTo(moveTime, moveDestinationX));
    }

    private IEnumerator DoMoveTo(float moveTime, float moveDestinationX)
    {
        // A destination at or to the left of the current x does nothing.
        if (moveDestinationX > transform.position.x)
        {
            float startPosX = transform.position.x;
            float moveLength = moveDestinationX - startPosX;
            // Time of the last key; the curve's output at each step is multiplied by the full move
            // length.
            float moveCurveLength = _moveCurve[_moveCurve.length - 1].time;
            float timer = 0f;
            int starNum = 0;
            while (timer <= moveTime)
            {
                // With start 0, destination 10 and a curve value of 0.5, the object sits at x 5.
                // Stars at 3 and 4 start fading, the star at 7 stops the scan, and starNum becomes
                // 2 so faded stars are not visited again.
                float moveValue = _moveCurve.Evaluate(Mathf.Min(moveCurveLength, timer / moveTime));
                transform.position = new Vector3(startPosX + moveLength * moveValue, transform.position.y, transform.position.z);
                if (transform.position.x > moveDestinationX)
                {
                    transform.position = new Vector3(moveDestinationX, transform.position.y, transform.position.z);
                }
                for (int i = starNum; i < _allStars.Length; i++)
                {
                    if (_allStars[i].transform.position.x <= transform.position.x)
                    {
                        StartCoroutine(FadeStar(_allStars[i], 0.3f));
                    }
                    else
                    {
                        break;
                    }
                    starNum++;
                }
                timer += Time.deltaTime;
                yield return null;
            }
            // Snaps to the exact destination, since the last loop step can stop short of it.
            transform.position = new Vector3(moveDestinationX, transform.position.y, transform.position.z);
        }
    }

    private IEnumerator FadeStar(SpriteRenderer star, float time)
    {
        float startTime = Time.time;
        Color c = star.color;
        // The star's Animator is destroyed first, so this fade is the only thing changing the star
        // from here on.
        Destroy(star.GetComponent<Animator>());
        while (Time.time - startTime <= time)
        {
            // Alpha always runs from 1 to 0, whatever the star's alpha was before.
            c.a = Mathf.Lerp(1f, 0f, (Time.time - startTime) / time);
            star.color = c;
            yield return new WaitForEndOfFrame();
        }
        // Forces full transparency, as the last frame inside the loop may leave a small alpha.
        c.a = 0f;
        star.color = c;
    }

    public void AnimateTransformToMoon()
    {
        _sumMoonAnimator.SetTrigger("transform");
    }

    public void ShowIdleMoon()
    {
        _sumMoonAnimator.SetBool("sun", false);
        _sumMoonAnimator.SetTrigger("idle");
    }

    public void ShowIdleSun()
    {
        _sumMoonAnimator.SetBool("sun", true);
        _sumMoonAnimator.SetTrigger("idle");
    }
}

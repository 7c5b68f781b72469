/*
 * Moves the review timeline along x and updates the clouds and stars against its position. Init
 * places it and applies forced visibility so already-passed items change instantly. From then on,
 * Update applies animated visibility each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.Review
{
    public class ReviewScreenTimelineController : MonoBehaviour
    {
        [SerializeField] private List<ReviewScreenCloudController> _clouds;
        [SerializeField] private List<ReviewScreenStarController> _stars;

        [SerializeField] private AnimationCurve _moveCurve;

        private bool _initialized = false;

        public void Init(float posX)
        {
            transform.position = new Vector3(posX, transform.position.y, transform.position.z);

            foreach (ReviewScreenCloudController cloud in _clouds)
            {
                cloud.UpdateVisibility(transform.position.x, true);
            }

            foreach (ReviewScreenStarController star in _stars)
            {
                star.UpdateVisibility(transform.position.x, true);
            }

            _initialized = true;
        }

        public void MoveTo(float moveTime, float moveDestinationX)
        {
            // Stops any running move, so a new target replaces the old one.
            StopAllCoroutines();
            StartCoroutine(DoMoveTo(moveTime, moveDestinationX));
        }

        private IEnumerator DoMoveTo(float moveTime, float moveDestinationX)
        {
            // Only moves forward; a target at or behind the current x does nothing.
            if (moveDestinationX > transform.position.x)
            {
                Vector3 pos = transform.position;
                float startPosX = pos.x;
                float moveLength = moveDestinationX - startPosX;
                float moveCurveLength = _moveCurve[_moveCurve.length - 1].time;
                float timer = 0f;

                while (timer <= moveTime)
                {
                    // Normalized time is capped at the curve's last key time. The curve value
                    // scales the full length: start 2, target 6 and value 0.5 give x 4.
                    float moveValue = _moveCurve.Evaluate(Mathf.Min(moveCurveLength, timer / moveTime));

                    transform.position = new Vector3(startPosX + (moveLength * moveValue), transform.position.y,
                        transform.position.z);

                    pos = transform.position;

                    // Clamps curve overshoot so x never passes the target.
                    if (pos.x > moveDestinationX)
                        transform.position = new Vector3( moveDestinationX, transform.position.y, transform.position.z);

                    timer += Time.deltaTime;
                    yield return null;
                }
            }
        }

        private void Update()
        {
            if (_initialized)
            {
                foreach (ReviewScreenCloudController cloud in _clouds)
                {
                    cloud.UpdateVisibility(transform.position.x, false);
                }

                foreach (ReviewScreenStarController star in _stars)
                {
                    star.UpdateVisibility(transform.position.x, false);
                }
            }
        }
    }
}

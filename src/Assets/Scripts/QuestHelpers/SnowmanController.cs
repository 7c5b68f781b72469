using ParticlePlayground;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class SnowmanController : MonoBehaviour
{
    [SerializeField]
    private Animator _animator = null;

    [SerializeField]
    private PlaygroundParticlesC _particles = null;

    [SerializeField]
    private int _particlesSnapshotsCount = 2;
    private int _currParticles = 0;

    [SerializeField]
    private float _firstJumpDelay = 3.0f;
    private bool _wasTapped = false;

    public void ChangeParticles()
    {
        // Increments before wrapping. With 2 snapshots this loads 1, 0, 1, 0 and so on; a count of
        // zero throws.
        _particles.Load(++_currParticles % _particlesSnapshotsCount);
    }

    public IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(_firstJumpDelay);

        // After the first delay, the snowman tries to jump every 5 seconds until it is tapped.
        while (!_wasTapped)
        {
            yield return new WaitForSeconds(5.0f);

            // If user hasn't tapped snowman yet and there isn't any window opened
            if (!_wasTapped && App.Instance.WindowManager.LastWindowInStack == null)
            {
                Jump();
            }
        }
    }

    public void OnMouseDown()
    {
        // This is set before the UI check, so a tap over UI still stops the idle jumps.
        _wasTapped = true;

        var eventSystem = EventSystem.current;

        if (eventSystem != null)
        {
            // Ignore taps that land on UI elements
            {
                var pointerEventData = new PointerEventData(eventSystem);

                // Mouse clicking position needs to be passed to pointerEventData parameter
                pointerEventData.position = Input.mousePosition;

                var raycastResultsList = new System.Collections.Generic.List<RaycastResult>();

                // If there are no UI objects around mouse clickable area, length of the raycastResultsList is equal to 0
                eventSystem.RaycastAll(pointerEventData, raycastResultsList);

                if (raycastResultsList.Count > 0)
                {
                    return;
                }
            }
        }

        
        {
            Vector3 worldPoint = Input.mousePosition;

            // This needs a camera tagged MainCamera.
            Ray ray = Camera.main.ScreenPointToRay(worldPoint);

            RaycastHit hit;

            // The return value is ignored. On a miss, hit keeps a null collider and the check
            // below fails.
            Physics.Raycast(ray, out hit, float.MaxValue);

            // Only a hit on this exact object jumps, not a hit on a child's collider.
            if (hit.collider && hit.collider.gameObject == base.gameObject)
            {
                Jump();
            }
        }
    }

    private void Jump()
    {
        _animator.SetTrigger("tap");
        App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_wrong_tap");
    }
}

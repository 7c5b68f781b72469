/*
 * Flies a reward from the gift box's own camera view to a counter shown by the UI camera. The
 * landing point is the counter's screen position projected into the reward camera's world at depth
 * OFFSET. Star rewards fly each Animator child separately on staggered copies of the star mover;
 * any other reward moves the gift transform itself on the default mover. Every moving transform
 * gets a particle trail, kept in _particles and moved along by ParticlesTrail each frame. After
 * the moves end, the gift is destroyed and the finish callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyToMetaScreen : MonoBehaviour
{
    private Transform _target = null;

    [SerializeField] private BezierCurveMover _defaultMover;
    [SerializeField] private BezierCurveMover _starMover;

    [SerializeField] private RectTransform _counter;
    [SerializeField] private Camera _UICamera;
    private Camera _rewardCamera = null;

    private const float OFFSET = 1.33f;

    private Action _onFinish;
    private Action _onEndFly;
    private Action _onSingleFlyCompleted;

    /// <summary>
    /// Maps each moving transform to its trail particle; an entry lives from spawn until that
    /// transform's move-complete callback.
    /// </summary>
    Dictionary<Transform, Transform> _particles = new Dictionary<Transform, Transform>();

    private const string SPARKL_TAIL_KEY = "pp_gift_tail";
    private const string STAR_FLY_KEY = "fly";

    [SerializeField] private float _delayBetweenStars = 0.2f;
    string _gifID = string.Empty;

    public void StartFlying(GiftBoxController giftBoxController, Action onEndFly = null, Action onFinish = null, Action onSingleRewardFlyCompleted = null)
    {
        _target = giftBoxController.GiftTransform;
        _rewardCamera = giftBoxController.LocalCamera;
        _gifID = giftBoxController.CurrentGift;
        _onEndFly = onEndFly;
        _onFinish = onFinish;
        _onSingleFlyCompleted = onSingleRewardFlyCompleted;
        StartCoroutine(Fly());
    }


    private IEnumerator Fly()
    {
        Vector3 lastPoint = Vector3.zero;
        // The counter is taken to screen space with the UI camera, then back into world space with
        // the reward camera at distance OFFSET. This makes the gift, seen through its own camera,
        // land over the counter.
        Vector3 v = _UICamera.WorldToScreenPoint(_counter.position);

        lastPoint = _rewardCamera.ScreenToWorldPoint(new Vector3(v.x, v.y, OFFSET));

        Coroutine particleMove = StartCoroutine(ParticlesTrail());

        BezierCurveMover mover = _defaultMover;

        if (RewardScreenNew.IsStar(_gifID))
        {
            
            Animator[] anims = _target.GetComponentsInChildren<Animator>();

            if (anims.Length > 0)
            {
               
                // All stars but the last start without being awaited. The last is yielded, so Fly
                // resumes only when it finishes. Delays grow with the index: with 0.2 and three
                // stars they are 0, 0.2 and 0.4 s.
                for (int i = 0; i < (anims.Length - 1); i++)
                {
                    anims[i].SetTrigger(STAR_FLY_KEY);
                    StartCoroutine(StartFlying(anims[i].transform, lastPoint, i));
                }

                int numb = anims.Length - 1;
                anims[numb].SetTrigger(STAR_FLY_KEY);
                yield return StartFlying(anims[numb].transform, lastPoint, numb);
            }
        }
        else
        {
            _particles.Add(_target, App.Instance.ParticlesManager.SpawnParticles(SPARKL_TAIL_KEY, _target.position, Vector3.zero).transform);

            yield return mover.StartMove(_target,
                                        _target.position,
                                        lastPoint,
                                        () =>
                                        {

                                            if (_onEndFly != null)
                                                _onEndFly();

                                            Destroy(_particles[_target].gameObject);
                                            _particles.Remove(_target);
                                        });
        }
        // The trail loop never ends by itself, so it is stopped here once the awaited move is
        // done.
        StopCoroutine(particleMove);

        Destroy(_target.gameObject);

        if (_onFinish != null)
        {
            _onFinish();
        }
        _rewardCamera = null;
        _onFinish = null;
    }

    private IEnumerator StartFlying(Transform target, Vector3 lastPoint, int numb)
    {
        _particles.Add(target, App.Instance.ParticlesManager.SpawnParticles(SPARKL_TAIL_KEY, target.position, Vector3.zero).transform);

        // Each star moves with its own copy of _starMover, so the concurrent moves don't share one
        // mover.
        BezierCurveMover mover = (BezierCurveMover)_starMover.Clone();

        yield return mover.StartMoveWithDelay(target,
                                    target.position,
                                    lastPoint,
                                    _delayBetweenStars * numb,
                                    () =>
                                    {
                                        if (_onEndFly != null)
                                            _onEndFly();

                                        Destroy(_particles[target].gameObject);
                                        _particles.Remove(target);
                                    });
        // Runs once per star, after that star's move; the non-star path never calls it.
        if(_onSingleFlyCompleted != null)
        {
            _onSingleFlyCompleted();
        }
    }

    /// <summary>
    /// Endless loop that snaps each trail to the position of its moving transform every frame until
    /// Fly stops it.
    /// </summary>
    private IEnumerator ParticlesTrail()
    {
        while (true)
        {
            foreach (KeyValuePair<Transform, Transform> value in _particles)
            {
                value.Value.position = value.Key.position;
            }

            yield return null;
        }
    }

  
}

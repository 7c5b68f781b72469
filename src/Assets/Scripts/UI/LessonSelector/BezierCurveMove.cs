using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BezierCurveMove : MonoBehaviour
{
    [SerializeField] private float _moveTime = 1f;
    [SerializeField] private Transform _endPoint;
    [SerializeField] private List<Transform> _controlPoints = new List<Transform>();
    [SerializeField] private AnimationCurve _rotationZCurve;

    public void SetMoveTime(float moveTime)
    {
        _moveTime = moveTime;
    }

    public void SetRotationZCurve(AnimationCurve curve)
    {
        _rotationZCurve = curve;
    }

    public IEnumerator StartMove()
    {
        return StartMove(transform, null);
    }

    public IEnumerator StartMove(Transform target, Action onFinish)
    {
        return StartMove(target, target.position, _endPoint.position, _controlPoints.ConvertAll(p => p.position), onFinish);
    }

    public IEnumerator StartMove(Transform target, Vector3 from, Vector3 to, List<Vector3> controls, Action onFinish = null, Action onStep = null)
    {
        var points = new List<Vector3> { from };
        if (controls != null)
        {
            points.AddRange(controls);
        }
        points.Add(to);

        for (float time = 0f; ; time += Time.deltaTime)
        {
            float t = _moveTime > 0f ? Mathf.Clamp01(time / _moveTime) : 1f;
            target.position = PointAt(points, t);
            if (_rotationZCurve != null && _rotationZCurve.length > 0)
            {
                var angles = target.localEulerAngles;
                angles.z = _rotationZCurve.Evaluate(t);
                target.localEulerAngles = angles;
            }
            if (onStep != null)
            {
                onStep();
            }
            if (t >= 1f)
            {
                break;
            }
            yield return null;
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    private static Vector3 PointAt(List<Vector3> points, float t)
    {
        var work = new List<Vector3>(points);
        for (int n = work.Count - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
            {
                work[i] = Vector3.Lerp(work[i], work[i + 1], t);
            }
        }
        return work[0];
    }
}

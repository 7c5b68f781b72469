using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BezierCurveMover : ICloneable
{
    [SerializeField] private float _moveTime = 1f;
    [SerializeField] private Vector3 _controlOffset = Vector3.up;

    public IEnumerator StartMove(Transform target, Vector3 from, Vector3 to, Action onFinish)
    {
        Vector3 control = (from + to) * 0.5f + _controlOffset;
        for (float t = 0; t < _moveTime; t += Time.deltaTime)
        {
            float k = t / _moveTime;
            target.position = from * ((1 - k) * (1 - k)) + control * (2 * (1 - k) * k) + to * (k * k);
            yield return null;
        }
        target.position = to;
        if (onFinish != null)
            onFinish();
    }

    public IEnumerator StartMoveWithDelay(Transform target, Vector3 from, Vector3 to, float delay, Action onFinish)
    {
        yield return new WaitForSeconds(delay);
        yield return StartMove(target, from, to, onFinish);
    }

    public object Clone()
    {
        return MemberwiseClone();
    }
}

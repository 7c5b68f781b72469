using System;
using UnityEngine;

public class ProgressAccumulator : MonoBehaviour
{
    private int _maxProgress;
    private int _progress;

    public event Action OnProgressChanged;

    public float[] StarThresholds { get; private set; }

    public float Score
    {
        get { return _maxProgress > 0 ? (float)_progress / _maxProgress : 0f; }
    }

    public int Stars
    {
        get { return StarThresholds == null ? 0 : Array.FindAll(StarThresholds, threshold => Score >= threshold).Length; }
    }

    public void Initialize(int maxProgress, float starThreshold1, float starThreshold2, float starThreshold3)
    {
        _maxProgress = maxProgress;
        _progress = 0;
        StarThresholds = new[] { starThreshold1, starThreshold2, starThreshold3 };
        if (OnProgressChanged != null)
            OnProgressChanged();
    }
}

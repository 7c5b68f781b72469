using System;

/// <summary>Makes a recorded voice sound muffled (Tesla lesson): a one-pole low-pass, with the silence at both ends cut.</summary>
public static class LowPassFilter
{
    private const float Smoothing = 0.1f;
    private const float SilenceLevel = 0.02f;

    public static float[] ApplySimpleLowPassAndCut(float[] samples)
    {
        int start = Array.FindIndex(samples, s => Math.Abs(s) > SilenceLevel);
        int end = Array.FindLastIndex(samples, s => Math.Abs(s) > SilenceLevel);
        if (start < 0)
        {
            start = 0;
            end = samples.Length - 1;
        }
        var result = new float[end - start + 1];
        float value = 0f;
        for (int i = 0; i < result.Length; i++)
        {
            value += Smoothing * (samples[start + i] - value);
            result[i] = value;
        }
        return result;
    }
}

/*
 * Converts a speech recognition result and an attempt number into word points scaled to a per-word
 * maximum.
 */
using UnityEngine;
using DorneRen;

public static class PointsCounter {

    static int[,] ASR_RESULT_TO_WORD_POINTS = {
        { 0, 0, 0},
        { 6, 4, 1},
        { 8, 6, 2},
        { 10, 8, 3}
    };

    static int BASE_MAX_POINTS_PER_WORD = 10;

    public static int ToPoints(ASRResult result, int attempt, int maxPointsPerWord) {
        AssertResultToInt(result);

        // Attempts outside 1..3 are clamped, so attempt 5 reads the third column. Result 2 on
        // attempt 2 gives 6 base points, and with maxPointsPerWord 5 that becomes ceil(6 * 5 / 10)
        // = 3.
        attempt = Mathf.Clamp(attempt, CommonConstants.ONE, CommonConstants.THREE);
        int points = ASR_RESULT_TO_WORD_POINTS[(int) result, attempt - CommonConstants.ONE];
        int pointsByDiff = Mathf.CeilToInt(points * maxPointsPerWord / (float) BASE_MAX_POINTS_PER_WORD);
        Debug.Log($"ASRResult: {result}, points: {pointsByDiff}, attempt: {attempt}, " +
                  $"basePoints: {points}, maxPointsPerWord: {maxPointsPerWord}");
        return pointsByDiff;
    }

    static void AssertResultToInt(ASRResult result) {
        int foo = (int) result;
    }

    /// <summary>
    /// Any result whose integer value is 1 or more counts as successful.
    /// </summary>
    public static bool IsSuccessful(ASRResult result) {
        return (int) result >= CommonConstants.ONE;
    }
}

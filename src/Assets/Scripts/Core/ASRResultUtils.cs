/*
 * Grades a score against five cutoffs and returns EXCELLENT or a result one to three steps below
 * it. The first two cutoffs are fixed bands, and the difficulty picks one of the last three as the
 * lowest band.
 */
using System;
using UnityEngine;
namespace DorneRen
{
    public static class ASRResultUtils
    {        
        public static ASRResult GetASRResult(float score, int[] cutoffScores, Dramevio.Core.AppSettings.ASRDifficulty diff)
        {
            int normalCutOff = 0;
            // Easy uses cutoffScores[4], Medium [3] and Hard [2], so cutoffScores needs at least
            // five entries; an unhandled enum value throws.
            switch (diff)
            {
                case Dramevio.Core.AppSettings.ASRDifficulty.Easy:
                    normalCutOff = cutoffScores[4];
                    break;
                case Dramevio.Core.AppSettings.ASRDifficulty.Medium:
                    normalCutOff = cutoffScores[3];
                    break;
                case Dramevio.Core.AppSettings.ASRDifficulty.Hard:
                    normalCutOff = cutoffScores[2];
                    break;
                default:
                    throw new System.Exception("ASRDifficulty enum might have changed");
            }            
            int[] scoreToCheck =  new int[] { cutoffScores[0], cutoffScores[1], normalCutOff };
            ASRResult result = ASRResult.EXCELLENT;
            // Each cutoff the score does not exceed lowers the result one step, and the first
            // cutoff it does exceed stops the loop. With cutoffs {90,70,...} and a Medium cutoff
            // of 40, a score of 75 drops once (not over 90) and then stops at 70. A score equal to
            // a cutoff counts as not exceeding it.
            foreach (int cut in scoreToCheck)
            {
                if (score > cut)
                    break;
                result -= 1;
            }
            Debug.Log(string.Format("Score: {0}, ASRResult: {1}",score,result));
            return result;
        }
    }
}

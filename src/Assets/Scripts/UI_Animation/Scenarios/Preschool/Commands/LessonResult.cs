/*
 * Builds the result sent after a lesson from the raw point totals and the list of per-word
 * attempts. The constructor derives the pass state and scores. CollectWordData groups attempts by
 * word to produce correct and incorrect percentages, and ApplyAttemptData packs each attempt into
 * semicolon-joined detail strings. AttemptData holds one recognition attempt, and its IsSuccess
 * decides how that attempt is counted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.PreSchool {
    public class LessonResult : global::Preschool.Command.Result {
        /// <summary>
        /// Pass threshold as a fraction of max points.
        /// </summary>
        public static float PASSED_THRESHOLD = 0.6f; // 60%

        public class WordData {
            public int Success;
            public int Fail;
        }

        public readonly long StartTimestamp;
        public readonly long EndTimestamp;
        public readonly int Correct;
        public readonly int Incorrect;
        public readonly int MaxPoints;
        public readonly int Points;
        public readonly float Score;
        public readonly bool Passed;
        public readonly int ASRDiff;
        public readonly int OutoScore;
        public readonly float LessonTime;

        public string DetaildBid;
        public string VmDetailType;
        public string DetailScore;
        public string DetailSpeechTime;

        public List<int> TryScores = new List<int>();
        public List<AttemptData> Attempts;

        public LessonResult(uint startTimestamp, uint endTimestamp, float lessonTime, int maxPoints, int points, AppSettings.ASRDifficulty asrDiff, List<AttemptData> attemptsData) {
            Attempts = attemptsData;

            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
            MaxPoints = maxPoints;
            Points = points;
            // Passed is decided from this first Score, points over maxPoints. For example, 7 of 10
            // gives 0.7, which passes, and OutoScore becomes 70.
            Score = (float) points / maxPoints;
            Passed = IsPassed(Score);
            ASRDiff = (int) asrDiff;
            LessonTime = lessonTime;
            OutoScore = Mathf.FloorToInt(points * 100f / maxPoints);

            var wordData = CollectWordData(attemptsData);
            // Each word adds its rounded success and fail percentages. A word with 1 success and 1
            // fail adds 50 and 50, and a word with 2 successes adds 100 and 0, giving Correct 150
            // and Incorrect 50.
            foreach (var item in wordData) {
                var data = item.Value;
                Correct += Mathf.RoundToInt(100 * data.Success / (data.Success + (float) data.Fail));
                Incorrect += Mathf.RoundToInt(100 * data.Fail / (data.Success + (float) data.Fail));
            }

            // Score is then replaced by the floored percentage of Correct out of 100 per word, so
            // 150 of 200 gives 75. Passed keeps its earlier ratio-based value.
            var maxResult = wordData.Count * 100f;
            Score = Mathf.FloorToInt((Correct / maxResult) * 100f);

            ApplyAttemptData(attemptsData);
            Debug.Log(this);
        }

        public static bool IsPassed(float lessonResult) {
            return lessonResult >= PASSED_THRESHOLD;
        }

        /// <summary>
        /// Counts successes and failures per word ID; repeated attempts at one word add to the same
        /// entry.
        /// </summary>
        private Dictionary<string, WordData> CollectWordData(IList<AttemptData> attemptsData) {
            Dictionary<string, WordData> dict = new Dictionary<string, WordData>();
            foreach (var attemp in attemptsData) {
                if (!dict.ContainsKey(attemp.WordId)) {
                    dict.Add(attemp.WordId, new WordData());
                }

                if (attemp.IsSuccess()) {
                    dict[attemp.WordId].Success++;
                } else {
                    dict[attemp.WordId].Fail++;
                }
            }

            return dict;
        }

        /// <summary>
        /// Fills four parallel strings in attempt order, each joined by semicolons. An attempt with
        /// alias POOR, word cat and speech time 1200 gives the detail part poor{cat}p and the time
        /// part p:1200, and every type part is w.
        /// </summary>
        private void ApplyAttemptData(List<AttemptData> attemptsData) {
            int attemtCount = attemptsData.Count;
            string[] wIds = new string[attemtCount];
            string[] vmTypes = new string[attemtCount];
            string[] details = new string[attemtCount];
            string[] speachTimes = new string[attemtCount];

            for (int i = 0; i < attemptsData.Count; i++) {
                var attempt = attemptsData[i];
                string colorChar = attempt.ResultAlias.ToString().ToLower();
                var backEndChar = colorChar[0];
                wIds[i] = attempt.WordId;
                vmTypes[i] = "w";
                details[i] = $"{colorChar}{{{attempt.Word}}}{backEndChar}";
                // TryScores gets one raw recognition value per attempt, in the same order as the
                // detail strings.
                TryScores.Add(attempt.AsrResult);
                speachTimes[i] = $"{backEndChar}:{attempt.SpeachTime}";
            }

            DetaildBid = String.Join(";", wIds);
            VmDetailType = String.Join(";", vmTypes);
            DetailScore = String.Join(";", details);
            DetailSpeechTime = String.Join(";", speachTimes);
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<color=brown>Stage Results:</color>");
            sb.AppendFormat("StartTimestamp:{0}\n", StartTimestamp);
            sb.AppendFormat("EndTimestamp:{0}\n", EndTimestamp);
            sb.AppendFormat("Correct:{0}\n", Correct);
            sb.AppendFormat("Incorrect:{0}\n", Incorrect);
            sb.AppendFormat("MaxPoints:{0}\n", MaxPoints);
            sb.AppendFormat("Points:{0}\n", Points);
            sb.AppendFormat("Score:{0}\n", Score);
            sb.AppendFormat("Passed:{0}\n", Passed);
            sb.AppendFormat("DetaildBid:{0}\n", DetaildBid);
            sb.AppendFormat("VmDetailType:{0}\n", VmDetailType);
            sb.AppendFormat("DetailScore:{0}\n", DetailScore);
            sb.AppendFormat("TryScores:{0}\n", JsonConvert.SerializeObject(TryScores));
            sb.AppendFormat("DetailSpeechTime:{0}\n", DetailSpeechTime);
            sb.AppendFormat("ASRDiff:{0}\n", ASRDiff);
            sb.AppendFormat("OutoScore:{0}\n", OutoScore);
            sb.AppendFormat("LessonTime:{0}s\n", LessonTime);
            sb.AppendFormat("Attemps data:{0}\n", JsonConvert.SerializeObject(Attempts));
            return sb.ToString();
        }
    }

    public class AttemptData {
        public readonly string WordId;
        public readonly string Word;
        public readonly int AsrResult;
        public readonly int SpeachTime;
        public readonly string RecognizedFileURL;

        public readonly DorneRen.ASRResult ResultAlias;

        /// <summary>
        /// Stored as given; IsSuccess does not read it.
        /// </summary>
        public readonly bool Success;

        public AttemptData(string wordId, string word, int asrResult, DorneRen.ASRResult res, int speachTime = 0, bool success = true, string recognizedFileURL = null) {
            WordId = wordId;
            Word = word;
            AsrResult = asrResult;
            SpeachTime = speachTime;
            ResultAlias = res;
            Success = success;
            RecognizedFileURL = recognizedFileURL;
        }

        /// <summary>
        /// Only the POOR alias counts as a failure.
        /// </summary>
        public bool IsSuccess() {
            return ResultAlias != DorneRen.ASRResult.POOR;
        }

        public override string ToString() {
            return String.Format("WordId:{0} Word:{1} AsrResult:{2} SpeachTime:{3}\n",
                WordId, Word, AsrResult, SpeachTime);
        }
    }
}

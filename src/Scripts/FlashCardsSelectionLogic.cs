/*
 * Chooses five words for a flash-card game from the repetition vocabulary held by the app's map
 * model. GetWordsForFlashCards flattens the per-feature vocabulary into WordData entries and drops
 * words already played three times successfully or three times unsuccessfully. It also averages
 * the scores of the words it keeps. TryGetWords then splits the kept words into four score bands
 * around that average and draws words from them in fixed band priorities, and the result is
 * shuffled. When the vocabulary has no features or fewer than five words survive, the static
 * fallback list is returned instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Dramevio.PreSchool.Model;
using UnityEngine;
using Dramevio.Core;
using Dramevio.Common.Requests.Remote;

namespace Dramevio.PreSchool
{
    public class FlashCardsSelectionLogic
    {
        /// <summary>
        /// Flattened per-word entry. Score holds the ASR score chosen in VocabularyToWordsData, and
        /// LastPlayed holds seconds elapsed since the word's timestamp, which within this class
        /// only feeds the log dump.
        /// </summary>
        public class WordData
        {
            public string Id = null;
            public float Score = 0;
            public double LastPlayed = 0;
            public int SuccessCount = 0;
            public int FailCount = 0;
        }

        /// <summary>
        /// A word is dropped once either its success count or its fail count reaches 3, so only
        /// words with at most 2 of each stay eligible.
        /// </summary>
        private const int MaxGamesPerWordSuccess = 3;
        private const int MaxGamesPerWordFail = 3;
        /// <summary>
        /// Size of the result; TryGetWords fills exactly this many slots with five picks.
        /// </summary>
        private const int WordsToFind = 5;

        /// <summary>
        /// Every failure path returns this same static array instance directly, so callers receive
        /// the shared array itself.
        /// </summary>
        public static readonly WordData[] FallbackWords = new[]
        {
            new WordData { Id = "vm_29665", Score = 50 },
            new WordData { Id = "vm_29661", Score = 50 },
            new WordData { Id = "vm_29664", Score = 50 },
            new WordData { Id = "vm_29659", Score = 50 },
            new WordData { Id = "vm_29660", Score = 50 },
        };

        public WordData[] GetWordsForFlashCards()
        {
            var foundWords = new WordData[WordsToFind];

            var response = App.Instance.MapModel.RepetitionVocabularyResponse;
            RepetitionVocabularyByFeatureResponse.RepetitionVocabulary voc = response.repetitionVocabulary;

            // A null features map leaves nothing to flatten, and returning here avoids iterating a
            // null dictionary further down.
            if (voc.features == null)
            {
                //sent from the web with an empty repetitionVocabulary
                //This should not happen on release
                LogError("The vocabulary is empty. Returning fallback words");
                return FallbackWords;
            }

            VocabularyToWordsData(voc, out List<WordData> allWords, out float avarageScore);
            DumpWords(allWords);

            bool wordsFound = TryGetWords(ref foundWords, ref allWords, avarageScore);

            if (wordsFound)
            {
                // Shuffling removes the fixed slot order in which TryGetWords placed words by
                // band, so the first three cards are not always the poor-first picks.
                Shuffle(ref foundWords);
                DumpWords("Words found:\n", foundWords);
                return foundWords;
            }
            else
            {
                LogError("No words found. Returning fallback word");
                return FallbackWords;
            }
        }

        private void VocabularyToWordsData(RepetitionVocabularyByFeatureResponse.RepetitionVocabulary voc,
            out List<WordData> words, out float avarageScore)
        {
            StringBuilder strippedWordsInfo = new StringBuilder();
            words = new List<WordData>();
            float totalScore = 0f;

            //skip words played too many times
            foreach (var f in voc.features)
            {
                foreach (var word in f.Value.words)
                {
                    // Example: successCount 3 with failCount 0 is dropped, while successCount 2
                    // with failCount 2 is kept.
                    if (word.Value.failCount >= MaxGamesPerWordFail ||
                        word.Value.successCount >= MaxGamesPerWordSuccess)
                    {
                        strippedWordsInfo.AppendFormat("Removing {0} s:{1} f:{2}\n",
                            word.Key, word.Value.successCount, word.Value.failCount);
                        continue;
                    }

                    // Example of the fallback below: avg 0 with last 55 gives a score of 55, while
                    // avg 70 with last 20 gives 70.
                    int avgScore = word.Value.avgASRScore;
                    int lastScore = word.Value.lastASRScore;

                    // Если ASR не была пройдена ни разу, или 0 ($avgScore) это результат, то учитывать будем lastScore
                    int score = avgScore != 0? avgScore : lastScore;
                    // Seconds between the current UTC time and the word's stored timestamp.
                    double interval = TimeSinceTimestamp(word.Value.timestamp);

                    WordData wordData = new WordData
                    {
                        Id = word.Key,
                        Score = score,
                        LastPlayed = interval,
                        SuccessCount = word.Value.successCount,
                        FailCount = word.Value.failCount
                    };

                    words.Add(wordData);
                    totalScore += wordData.Score;
                }
            }

            // This averages over kept words only. If every word was dropped this is 0f/0, which
            // yields NaN rather than throwing, but TryGetWords rejects any list shorter than five
            // before the average is used.
            avarageScore = totalScore / words.Count;

            if (strippedWordsInfo.Length > 0)
            {
                Log("Removed words because of success/fail count\n" + strippedWordsInfo);
            }
        }

        private bool TryGetWords(ref WordData[] wordsFound, ref List<WordData> allWords, float avarageScore)
        {
            //first we form 4 boxes where each box has a cutoff on asr points level
            //poor     0 ...  avgAsrScore - cutoff
            //fair     avgAsrScore - cutff ... avgAsrScore
            //moderate avgAsrScore ... avgAsrScore + cutoff
            //good     avgAsrScore + cutoff ... 100

            //then we pick 3 words with priority poor, fair, moderate, good
            //then we pick one word with priority moderate, poor, fair, good
            //then we pick one word with priority good, poor, fair, moderate

            //if we dont have enough words in one of the boxes we can take it from other one with only exception.
            //we cant get more words from box then it has.

            if (allWords.Count < WordsToFind)
            {
                Log("Skip we it has only {0} words", allWords.Count);
                return false;
            }

            // Band edges are fractions of the average. With an average of 60, fair starts at 40.2,
            // moderate at 60 and good at 79.8, so a score of 45 lands in fair and 80 lands in
            // good.
            float fromPointsFair = avarageScore - avarageScore * 0.33f;
            float toPointsFair = avarageScore;
            float fromPointsGood = toPointsFair + avarageScore * 0.33f;

            var poor = new List<WordData>();
            var fair = new List<WordData>();
            var moderate = new List<WordData>();
            var good = new List<WordData>();

            int i = 0;
            foreach (var word in allWords)
            {
                // Bands are checked from the top down, so each word falls into exactly one band
                // and a score equal to an edge goes to the higher band.
                if (word.Score >= fromPointsGood)
                {
                    good.Add(word);
                }
                else if (word.Score >= toPointsFair)
                {
                    moderate.Add(word);              
                }
                else if (word.Score >= fromPointsFair)
                {
                    fair.Add(word);
                }
                else
                {
                    poor.Add(word);
                }
                ++i;
            }

            if (i < WordsToFind)
            {
                Log("No enough words to create game\n");
                return false;
            }

            //sort boxes by score and by new words
            poor.Sort(WordsDataSorter);
            // After both sorts each band lists never-played words first and then played words,
            // each group in ascending score. TryGetWord takes the head of a band, so picks favour
            // new and lower-scoring words.
            poor.Sort(WordsDataNewSorter);
            fair.Sort(WordsDataSorter);
            fair.Sort(WordsDataNewSorter);
            moderate.Sort(WordsDataSorter);
            moderate.Sort(WordsDataNewSorter);
            good.Sort(WordsDataSorter);
            good.Sort(WordsDataNewSorter);

            //show structure
            DumpBoxes(poor, fair, moderate, good, fromPointsGood, toPointsFair, fromPointsFair);

            //get words patern 1
            GetWordPatern1(ref poor, ref fair, ref moderate, ref good, ref wordsFound[0]);

            //get words patern 1
            GetWordPatern1(ref poor, ref fair, ref moderate, ref good, ref wordsFound[1]);

            //get words patern 1
            GetWordPatern1(ref poor, ref fair, ref moderate, ref good, ref wordsFound[2]);

            //get words patern 2
            GetWordPatern2(ref poor, ref fair, ref moderate, ref good, ref wordsFound[3]);

            //get words patern 3
            GetWordPatern3(ref poor, ref fair, ref moderate, ref good, ref wordsFound[4]);

            // Every slot is filled at this point, because each pattern falls through all four
            // bands and at least five words were split among them, so no pick finds all bands
            // empty.
            return true;
        }

        //patern 1 poor fair moderate good
        private void GetWordPatern1(ref List<WordData> poor, ref List<WordData> fiar, 
            ref List<WordData> moderate, ref List<WordData> good, ref WordData word)
        {
            // Takes from the first non-empty band in the order poor, fair, moderate, good. If all
            // four bands are empty, word keeps whatever value it held before.
            if (TryGetWord(ref poor, ref word))
            {
                return;
            }

            if (TryGetWord(ref fiar, ref word))
            {
                return;
            }

            if (TryGetWord(ref moderate, ref word))
            {
                return;
            }

            if (TryGetWord(ref good, ref word))
            {
                return;
            }
        }

        //patern 2 moderate poor fair good
        private void GetWordPatern2(ref List<WordData> poor, ref List<WordData> fiar,
            ref List<WordData> moderate, ref List<WordData> good, ref WordData word)
        {
            // Moderate is tried first here, so the fourth card goes to a word scored at or just
            // above the average when one remains.
            if (TryGetWord(ref moderate, ref word))
            {
                return;
            }

            if (TryGetWord(ref poor, ref word))
            {
                return;
            }

            if (TryGetWord(ref fiar, ref word))
            {
                return;
            }

            if (TryGetWord(ref good, ref word))
            {
                return;
            }
        }

        //patern 3 good poor fair moderate
        private void GetWordPatern3(ref List<WordData> poor, ref List<WordData> fiar,
            ref List<WordData> moderate, ref List<WordData> good, ref WordData word)
        {
            // Good is tried first here, so the fifth card goes to a high-scoring word when one
            // remains.
            if (TryGetWord(ref good, ref word))
            {
                return;
            }

            if (TryGetWord(ref poor, ref word))
            {
                return;
            }

            if (TryGetWord(ref fiar, ref word))
            {
                return;
            }

            if (TryGetWord(ref moderate, ref word))
            {
                return;
            }
        }

        bool TryGetWord(ref List<WordData> list, ref WordData word)
        {
            // An empty band returns false without touching word, which lets the calling pattern
            // fall through to its next band.
            if (list.Count == 0)
            {
                return false;
            }

            // Takes the head of the sorted band and removes it, so the same word cannot fill two
            // slots.
            word = list[0];
            list.Remove(word);
            return true;
        }

        void Log(string msg, params object[] args)
        {
            // msg is used as the format string, so args fill placeholders such as {0} and any
            // literal braces in msg must be escaped.
            Debug.LogFormat("[FlashCards] " + msg, args);
        }

        void LogError(string msg, params object[] args)
        {
            Debug.LogErrorFormat("[FlashCards][ERROR] " + msg, args);
        }

        private double TimeSinceTimestamp(long timestamp)
        {
            // The result is negative if the converted timestamp lies after the current UTC time.
            return (DateTime.UtcNow - Timestamp.TimestampToTime(timestamp)).TotalSeconds;
        }

        private static int WordsDataSorter(WordData a, WordData b)
        {
            return a.Score.CompareTo(b.Score);
        }

        private static int WordsDataNewSorter(WordData a, WordData b)
        {
            // A word counts as new when it has neither a success nor a fail recorded. New words
            // sort before played ones, and two words of the same kind fall back to ascending
            // score.
            bool aNew = a.FailCount == 0 && a.SuccessCount == 0;
            bool bNew = b.FailCount == 0 && b.SuccessCount == 0;

            if (aNew == bNew)
            {
                return WordsDataSorter(a, b);
            }

            return aNew? -1 : 1;
        }

        private void DumpWords(List<WordData> words)
        {
            StringBuilder sb = new StringBuilder();
            DumpWords(sb, words);
            Log(sb.ToString());
        }

        private void DumpBoxes(List<WordData> box1Poor, List<WordData> box2Fair, List<WordData> box3Moderate, List<WordData> box4Good,
            float topBreak, float middleBreak, float lowBreak)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Boxes:");

            sb.AppendFormat("Box 4 ( Score >= {0} )\n", topBreak);
            DumpWords(sb, box4Good);

            sb.AppendFormat("Box 3 ( Score >= {0} )\n", middleBreak);
            DumpWords(sb, box3Moderate);

            sb.AppendFormat("Box 2 ( Score >= {0} )\n", lowBreak);
            DumpWords(sb, box2Fair);

            sb.AppendFormat("Box 1 ( Score < {0} )\n", lowBreak);
            DumpWords(sb, box1Poor);

            Log(sb.ToString());
        }

        public static void DumpWords(StringBuilder sb, IEnumerable<WordData> words)
        {
            var mapModel = App.Instance.MapModel;

            foreach (WordData word in words)
            {
                // Each word's title is looked up in MapModel.WordsList by its Id.
                sb.AppendFormat("id:{0}({1}) avScore:{2} s:{3} f:{4} lastPlayed: {5} \n",
                    word.Id, mapModel.WordsList[word.Id].Title, word.Score, word.SuccessCount, word.FailCount, SecondsToString(word.LastPlayed));
            }
        }

        static string SecondsToString(double lastPlayed)
        {
            // Example: 90061 seconds is one day, one hour, one minute and one second, and formats
            // as 01d01h:01m:01s.
            TimeSpan t = TimeSpan.FromSeconds(lastPlayed);
            return string.Format("{0:D2}d{1:D2}h:{2:D2}m:{3:D2}s", t.Days, t.Hours, t.Minutes, t.Seconds);
        }

        private void DumpWords(string msg, IEnumerable<WordData> words)
        {
            StringBuilder sb = new StringBuilder();
            DumpWords(sb, words);
            Log(msg + sb);
        }

        public static void Shuffle(ref WordData[] list)
        {
            // This is a Fisher–Yates shuffle done in place. Each step swaps position n with a
            // random index from 0 to n inclusive, so every ordering is reachable, and a new
            // time-seeded Random is created on each call.
            System.Random rng = new System.Random();
            int n = list.Length;

            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                WordData value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}

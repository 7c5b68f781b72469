/*
 * Converts the finished lesson results of one topic into a single lesson-result request and sends
 * it through SyncReceiver's sync flow. The constructor does all the work. For each result it looks
 * up the lesson in the topic from App.Instance.MapModel, works out the star fields, and for speech
 * modes builds an outro payload of the best attempt per word. It then wraps every report in one
 * LessonResultRequest and pushes it. ReceiveInternal later runs the pushed sync request, the two
 * response overrides report the outcome through FireOnReceive, and Responce reads the parsed
 * response from the stored request.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Remote;
using System.Collections.Generic;
using Dramevio.PreSchool.Model;
using Dramevio.Common.Localization;
using Dramevio.Core;

namespace Dramevio.PreSchool.Network
{
    public class DramevioLessonResultReceiver : SyncReceiver
    {
        /// <summary>
        /// Immutable input for one lesson: the scored result, the lesson id used to find the lesson
        /// in the topic, and the key used to look up the localized mode name.
        /// </summary>
        public class LessonResultReceiverData
        {
            public LessonResultReceiverData(LessonResult result, string lessonId, string intModeDescription)
            {
                Result = result;
                LessonId = lessonId;
                IntModeDescription = intModeDescription;
            }

            public LessonResult Result { get; private set; }

            public string LessonId { get; private set; }

            public string IntModeDescription { get; private set; }
        }

        /// <summary>
        /// Set once by the constructor; Responce reads its Result after the sync request has
        /// completed.
        /// </summary>
        LessonResultRequest _request = null;
        /// <summary>
        /// Every result in lessonResults must belong to topicId, because each LessonId is resolved
        /// through that topic's lessons.
        /// </summary>
        public DramevioLessonResultReceiver(string topicId, IEnumerable<LessonResultReceiverData> lessonResults)
        {
            var topic = App.Instance.MapModel.GetTopic(topicId);
            var lessonReportDataList = new List<LessonResultRequest.BaseLessonReportData>();

            using (var enumerator = lessonResults.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var lessonResult = enumerator.Current;

                    // Example: for a lesson already marked passed, stars is 1 and starsEarned
                    // stays false. For a lesson not yet passed with OutoScore 85, IsPassed
                    // receives 0.85 and its answer decides starsEarned.
                    int stars = 0;
                    bool starsEarned = false;
                    var lesson = topic.FindTopicLessonById(lessonResult.LessonId);
                    if (lesson.isPassed)
                    {
                        stars = 1;
                    }
                    else
                    {
                        // OutoScore is divided by 100.0f before the check, so IsPassed is handed a
                        // fraction rather than the raw score.
                        starsEarned = LessonResult.IsPassed(lessonResult.Result.OutoScore / 100.0f);
                    }
                    UserOutroJson userOutroJson = null;
                    // The outro payload is built only for a ready user and for one of the thirteen
                    // listed IntMode values. In every other case userOutroJson stays null, and the
                    // report is sent with a null userOutroJson and no audios list.
                    if (AppSettings.Instance.AuthSettings.IsUserReady && 
                        (lesson.IntMode == "word_object_click" ||
                         lesson.IntMode == "pre_cm_sentence_repeat" ||
                         lesson.IntMode == "word_drag_repeat" ||
                         lesson.IntMode == "flashcards" ||
                         lesson.IntMode == "flashcards_cm" ||
                         lesson.IntMode == "game_tesla" ||
                         lesson.IntMode == "game_tesla_cm" ||
                         lesson.IntMode == "pre_cm_object_repeat_A" ||
                         lesson.IntMode == "pre_cm_object_repeat_B" ||
                         lesson.IntMode == "pre_cm_object_repeat_AB" ||
                         lesson.IntMode == "panda_speak" ||
                         lesson.IntMode == "pinguins_speak"||
                         lesson.IntMode == "pinguins_speak_cm"))
                    {
                        // lessonNumber is the zero-based position of the lesson in topic.Lessons,
                        // so the first lesson gives "0" and an id that is not found gives "-1".
                        userOutroJson = new UserOutroJson
                        {
                            outroscore = lessonResult.Result.OutoScore,
                            points = lessonResult.Result.Points,
                            status = lessonResult.Result.Passed ? 1 : 0,
                            modename = LocalizationManager.Instance.GetLocalizedString("navigation", lessonResult.IntModeDescription),
                            lessonNumber = topic.Lessons.FindIndex(l => l.Id == lessonResult.LessonId).ToString(),
                            type = "preschool",
                            lessonLanguage = "en_US",
                            lessonType = "vm",
                            lessonIconURL = string.Empty,
                            displayFields = new List<string>()
                            {
                                "resultXMLTemplate"
                            },
                            altdisplayFields = new List<string>()
                            {
                                "text"
                            },
                            locale = "en_US",
                            topicName = LocalizationManager.GetString("packages", "topicName" + topic.Id),
                            v = AppSettings.Instance.CLOUDAPP_VERSION.ToString(),
                            spid = AppSettings.Instance.SPID,
                            resultTeachables = new List<UserOutroJson.UserTeachableEntry>(),
                        };

                        // Builds one teachable entry per distinct word sound, each holding that
                        // word's highest-scoring attempt. Example: attempts A:40, B:70, A:90 give
                        // A(90) at i=0 and B(70) at i=1, while i=2 is skipped because A's sound is
                        // already listed.
                        for (var i = 0; i < lessonResult.Result.Attempts.Count; i++)
                        {
                            AttemptData maxWordAttempt = lessonResult.Result.Attempts[i];
                            // Entries are matched by the word's WordSound from MapModel.WordsList,
                            // not by WordId. Two words that share a sound therefore yield one
                            // entry, built from whichever word appears first.
                            if (userOutroJson.resultTeachables.FindIndex(r => r.audio == App.Instance.MapModel.WordsList[maxWordAttempt.WordId].WordSound) < 0)
                            {
                                // Only attempts from i onward are scanned. Earlier attempts of the
                                // same word cannot be missed, because the first attempt of a word
                                // is the one that creates its entry. Ties keep the earlier
                                // attempt, since the comparison is strictly greater.
                                for (var j = i; j < lessonResult.Result.Attempts.Count; j++)
                                {
                                    AttemptData attempt = lessonResult.Result.Attempts[j];
                                    if (maxWordAttempt.WordId == attempt.WordId && attempt.AsrResult > maxWordAttempt.AsrResult)
                                    {
                                        maxWordAttempt = attempt;
                                    }
                                }
                                var userTeachableEntry = new UserOutroJson.UserTeachableEntry()
                                {
                                    asrwords = new List<string>()
                                    {
                                        maxWordAttempt.Word
                                    },
                                    asrscores = new List<string>()
                                    {
                                        maxWordAttempt.AsrResult.ToString()
                                    },
                                    asrtotalscore = maxWordAttempt.AsrResult,
                                    asrtotalpronscore = maxWordAttempt.AsrResult,
                                    useraudio = maxWordAttempt.RecognizedFileURL,
                                    text = maxWordAttempt.Word,
                                    transcript = maxWordAttempt.Word,
                                    audio = App.Instance.MapModel.WordsList[maxWordAttempt.WordId].WordSound,
                                    image = App.Instance.MapModel.WordsList[maxWordAttempt.WordId].Image,
                                    isCorrect = maxWordAttempt.IsSuccess()
                                };

                                userOutroJson.resultTeachables.Add(userTeachableEntry);
                            }
                        }
                    }
                    // Both timestamps get "000" appended as text, so 1234 is sent as "1234000",
                    // which matches lessontime being multiplied by 1000. Reported stars is 1 if
                    // the lesson was passed before or is earned now. The starsEarned field is 1
                    // only in the second case. Each report gets a fresh 32-digit hex guid, because
                    // format "N" drops the hyphens.
                    var lessonReportData = new LessonResultRequest.LessonReportData
                    {
                        userid = AppSettings.Instance.AuthSettings.UserID,
                        lessonid = lessonResult.LessonId,
                        packageid = topic.Package.Id,
                        timespent_starttime = lessonResult.Result.StartTimestamp.ToString() + "000",
                        timespent_endtime = lessonResult.Result.EndTimestamp.ToString() + "000",
                        correct = lessonResult.Result.Correct,
                        incorrect = lessonResult.Result.Incorrect,
                        score = (int)lessonResult.Result.Score,
                        status = lessonResult.Result.Passed ? 1 : 0,
                        points = lessonResult.Result.Points,
                        maxpoints = lessonResult.Result.MaxPoints,
                        stars = starsEarned ? 1 : stars,
                        starsEarned = starsEarned ? 1 : 0,
                        detailscore = lessonResult.Result.DetailScore,
                        vmdetailtype = lessonResult.Result.VmDetailType,
                        detaildbid = lessonResult.Result.DetaildBid,
                        tryscores = lessonResult.Result.TryScores,
                        detailspeechtime = lessonResult.Result.DetailSpeechTime,
                        outroscore = lessonResult.Result.OutoScore,
                        asrDiff = lessonResult.Result.ASRDiff.ToString(),
                        guid = System.Guid.NewGuid().ToString("N"),
                        lessontime = (long)(lessonResult.Result.LessonTime * 1000.0f),
                        modename = LocalizationManager.Instance.GetLocalizedString("navigation", lessonResult.IntModeDescription),
                        reportType = "PreSchool",
                        userOutroJson = userOutroJson
                    };
                    // Copies only the non-empty user recording URLs from the teachables into
                    // audios, in entry order. An entry without a recording keeps its place in the
                    // payload but adds nothing here.
                    if (userOutroJson != null && userOutroJson.resultTeachables != null)
                    {
                        lessonReportData.audios = new List<string>();
                        foreach (var userTeachableEntry in userOutroJson.resultTeachables)
                        {
                            if (!string.IsNullOrEmpty(userTeachableEntry.useraudio)) lessonReportData.audios.Add(userTeachableEntry.useraudio);
                        }
                    }
                    lessonReportDataList.Add(lessonReportData);
                }
            }

            // All lessons go out together in one request, so the server answer covers the whole
            // batch.
            _request = new LessonResultRequest(lessonReportDataList);
            PushToSyncRequest(_request);
            AnalyticsService.PushSyncRequestAnalyticsData("Post Lesson Result");
        }

        /// <summary>
        /// Returns the response held by the request that the constructor stored.
        /// </summary>
        public LessonResultResponse Responce()
        {
            return _request.Result;
        }

        /// <summary>
        /// _syncRequest comes from the base class. Executing it leads to one of the response
        /// overrides below, which fires OnReceive.
        /// </summary>
        protected override void ReceiveInternal()
        {
            if (_request != null)
            {
                _syncRequest.Execute();
                AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
            }
            else
            {
                FireOnReceive(true, string.Empty);
            }
        }

        /// <summary>
        /// Reports success without checking the response body. Callers read the parsed data through
        /// Responce.
        /// </summary>
        protected override void OnResponseSuccess(Common.Requests.Core.IAppDataRequest sender, object response)
        {
            FireOnReceive(true, string.Empty);
        }

        /// <summary>
        /// Passes the request's own error text on to the receive listeners.
        /// </summary>
        protected override void OnResponseFailure(Common.Requests.Core.IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}

/*
 * Shape of a user dashboard reply: user and class lookups by string key, plus per-feature
 * DashboardData with a summary, an ASR breakdown and rankings. Many figures arrive as strings, so
 * arithmetic needs parsing first. Only classId has a default value; every nested object stays null
 * when the reply omits it.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;
using System;

namespace Dramevio.Common.Requests.Dashboard
{
    public class UserDashboardDataResponse : DataResponse
    {
        public Dictionary<string, DashboardUser> users;
        public Dictionary<string, DashboardClass> classes;
        public Dictionary<string, DashboardData> featureDashboardData;
        public String classId = string.Empty;

        public class DashboardClass
        {
            public string name;
        }

        public class DashboardUser
        {
            public string name;
            public string username;
            public string icon;
        }

        public class DashboardData
        {
            /// <summary>
            /// Summary, ASR and Ranking are separate sections, so each one needs its own null
            /// check.
            /// </summary>
            public Summary summary;
            public ASR asrLevelAnalysis;
            public Ranking ranking;

            public class Summary
            {
                public Result result;
                public Attendance attendance;
                public ProgressByPackage progressByPackage;

                public class Result {
                    /// <summary>
                    /// Counts arrive as strings; learned words, dialogs and sentences each pair
                    /// with a matching Total field.
                    /// </summary>
                    public string points;
                    public string stars;

                    public string learnedWords;
                    public string learnedWordsTotal;

                    public string learnedDialogs;
                    public string learnedDialogsTotal;

                    public string learnedSentences;
                    public string learnedSentencesTotal;

                    public string problemWords;
                    public string problemDialogs;
                    public string problemSentences;
                }

                public class Attendance {
                    /// <summary>
                    /// Unlike Result, the attendance figures are typed ints, and frequency is the
                    /// only string.
                    /// </summary>
                    public bool useDateFilter;
                    public int periodOfLearning;
                    public int durationOfLearning;
                    public string frequency;
                    public int totalAttendance;
                }

                public class ProgressByPackage {
                    /// <summary>
                    /// Maps string keys to string values; nothing here is parsed.
                    /// </summary>
                    public Dictionary<string, string> values;
                }
            }


            public class ASR{
                /// <summary>
                /// All three difficulty levels share one Difficulty record.
                /// </summary>
                public Difficulty lowDifficulty;
                public Difficulty middleDifficulty;
                public Difficulty highDifficulty;

                public class Difficulty {
                    /// <summary>
                    /// Holds totalTimes plus four grade buckets, all as strings.
                    /// </summary>
                    public string totalTimes;
                    public string good;
                    public string moderate;	
                    public string fair;
                    public string poor;
                }
            }

            public class Ranking{
                /// <summary>
                /// The four rankings share the RankingBy shape, and each has its own date-filter
                /// flag.
                /// </summary>
                public RankingBy byDuration;
                public RankingBy byTotalPoints;
                public RankingBy byProgress;
                public RankingBy byStars;	

                public class RankingBy {
                    public bool useDateFilter;
                    /// <summary>
                    /// Keyed by string; each entry also carries its own userId.
                    /// </summary>
                    public Dictionary<string, RankingUserData> values;

                    public class RankingUserData {
                        public string userId;
                        public string value;
                    }
                }
            }
        }
    }
}

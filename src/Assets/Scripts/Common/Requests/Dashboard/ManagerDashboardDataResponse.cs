/*
 * Shape of the manager dashboard reply: user and class lookups, per-feature report data, and hotel
 * and department name maps. Most collections start empty, so a reply that lacks them leaves empty
 * dictionaries rather than null. users and classes have no initializer and stay null until
 * assigned. For each feature, a HistoryReport and a StudyProgressRanking each map string keys to
 * fixed integer records.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;
using System;

namespace Dramevio.Common.Requests.Dashboard
{
    public class ManagerDashboardDataResponse : DataResponse
    {
        /// <summary>
        /// Reuses the user and class record types from UserDashboardDataResponse, so both replies
        /// share one shape for these entries.
        /// </summary>
        public Dictionary<string, UserDashboardDataResponse.DashboardUser> users;
        public Dictionary<string, UserDashboardDataResponse.DashboardClass> classes;
        /// <summary>
        /// key being featureId
        /// </summary>
        public Dictionary<string, ManagerDashboardData> featureDashboardData = new Dictionary<string, ManagerDashboardData>();
        public Dictionary<string, SimpleNameResponse> hotels = new Dictionary<string, SimpleNameResponse>();
        public Dictionary<string, SimpleNameResponse> departments = new Dictionary<string, SimpleNameResponse>();
        /// <summary>
        /// hotelId and classId default to empty strings, not null.
        /// </summary>
        public String hotelId = string.Empty;
        public String classId = string.Empty;

        /// <summary>
        /// Each hotel or department entry carries only a name.
        /// </summary>
        public class SimpleNameResponse
        {
            public string name;
        }

        public class ManagerDashboardData
        {
            public string type = string.Empty;
            public HistoryReport historyReport = new HistoryReport();
            public StudyProgressRanking studyProgressRanking = new StudyProgressRanking();

            public class HistoryReport
            {
                /// <summary>
                /// Keyed by string; each UserReport holds plain integer totals, which read as 0
                /// when absent.
                /// </summary>
                public Dictionary<string, UserReport> values = new Dictionary<string, UserReport>();

                public class UserReport
                {
                    public int stars;
                    public int points;
                    public int studyMins;
                    public int lessonStudied;
                    public int daysMore5Mins;
                }
            }

            public class StudyProgressRanking
            {
                /// <summary>
                /// Each UserProgress holds three integer counters, which read as 0 when absent.
                /// </summary>
                public Dictionary<string, UserProgress> values = new Dictionary<string, UserProgress>();

                public class UserProgress
                {
                    public int thisPeriod;
                    public int allPeriod;
                    public int total;
                }
            }
        }
    }
}

/*
 * Routes analytics to Unity Analytics. User details are sent as a user id, a birth year, a gender
 * and one custom event per contact field. Lesson events map onto the standard level start,
 * complete, fail and quit events, and custom and share events go through AnalyticsEvent or
 * Analytics.CustomEvent. Init only switches on device statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

// ReSharper disable once RedundantNameQualifier
using UnityAnalytics = UnityEngine.Analytics.Analytics;

// ReSharper disable once CheckNamespace
namespace Dramevio.AnalyticsSystem
{
    public class UnityAnalyticsPresentation : IAnalyticsPresentation
    {
        public void Init()
        {
            UnityAnalytics.deviceStatsEnabled = true; // optional
        }

        /// <summary>
        /// Only the year of birthDate is sent, and it must have a value because Value is read
        /// unchecked. Gender is skipped when it is null.
        /// </summary>
        public void SetUserInfo(string id, string username, string email, string phone, DateTime? birthDate, Gender? gender)
        {
            UnityAnalytics.SetUserId(id);
            UnityAnalytics.CustomEvent("UserName", new Dictionary<string, object>() { { "UserName", username } });
            UnityAnalytics.CustomEvent("Email", new Dictionary<string, object>()  { { "Email", email } });
            UnityAnalytics.CustomEvent("Phone", new Dictionary<string, object>() { { "Phone", phone } });
            UnityAnalytics.SetUserBirthYear(birthDate.Value.Year);
            if (gender.HasValue) UnityAnalytics.SetUserGender(gender.Value); //Still not implemented on Editor.
        }

        /// <summary>
        /// Lessons are reported as Unity levels, with the lesson id as the level name.
        /// </summary>
        public void LessonStart(string lessonId, Dictionary<string, object> data)
        {
            AnalyticsEvent.LevelStart(lessonId, data);
        }

        public void LessonComplete(string lessonId, Dictionary<string, object> data)
        {
            AnalyticsEvent.LevelComplete(lessonId, data);
        }

        public void LessonFail(string lessonId, Dictionary<string, object> data)
        {
            AnalyticsEvent.LevelFail(lessonId, data);
        }

        public void LessonQuit(string lessonId, Dictionary<string, object> data)
        {
            AnalyticsEvent.LevelQuit(lessonId, data);    
        }

        public void SendAnalyticsEvent(string eventName, IDictionary<string, object> data)
        {
            AnalyticsEvent.Custom(eventName, data); 
        }

        public void ShareEvent(SocialNetwork socialNetwork, string contentName, string userId, IDictionary<string, object> eventData)
        {
            // userId is passed as the sender and no recipient is given; contentName fills the
            // share type argument.
            AnalyticsEvent.SocialShare(contentName, socialNetwork, userId, null, eventData);
        }

        /// <summary>
        /// Goes straight to Analytics.CustomEvent rather than through the AnalyticsEvent wrapper
        /// that SendAnalyticsEvent uses.
        /// </summary>
        public void SendEvent(string eventName)
        {
            UnityAnalytics.CustomEvent(eventName);
        }

        public void SendEvent(string eventName, IDictionary<string, object> data)
        {
            UnityAnalytics.CustomEvent(eventName, data);
        }

        public void StartTimedEvent(string eventName, IDictionary<string, object> data)
        {
            //No implementation exist.
        }

        public void EndTimedEvent(string eventName, IDictionary<string, object> data)
        {
            //No implementation exist.
        }
    }
}

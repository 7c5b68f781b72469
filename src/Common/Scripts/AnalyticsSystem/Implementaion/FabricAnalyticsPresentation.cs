/*
 * Forwards the signed-in user's details to Crashlytics so that crash reports carry them. Init
 * turns on Crashlytics debug mode, and the event methods have empty bodies, so events sent through
 * this presentation are not recorded.
 */
using System;
using System.Collections.Generic;
using Fabric.Crashlytics;

// ReSharper disable once CheckNamespace

namespace Dramevio.AnalyticsSystem
{
    public class FabricAnalyticsPresentation : IAnalyticsPresentation
    {
        public void Init()
        {
            Crashlytics.SetDebugMode(true);
        }

        /// <summary>
        /// Id, name and email go through the dedicated Crashlytics setters, while phone, birth date
        /// and gender go in as custom key-value pairs. birthDate must have a value because Value is
        /// read without a check, and the date is stored as a short date string in the current
        /// culture's format.
        /// </summary>
        public void SetUserInfo(string id, string username, string email, string phone, DateTime? birthDate, UnityEngine.Analytics.Gender? gender)
        {
            Crashlytics.SetUserIdentifier(id);
            Crashlytics.SetUserName(username);
            Crashlytics.SetUserEmail(email);
            Crashlytics.SetKeyValue("Phone", phone);
            Crashlytics.SetKeyValue("BirthDate", birthDate.Value.ToShortDateString());
            Crashlytics.SetKeyValue("Gender", gender.ToString());
        }

        public void LessonStartEvent(string lessonId, Dictionary<string, object> data)
        {
        }

        public void LessonCompleteEvent(string lessonId, bool success, double score, Dictionary<string, object> data)
        {
        }

        public void ShareEvent(string method, string contentName, Dictionary<string, object> data)
        {
        }

        public void SendEvent(string eventName)
        {
        }

        public void SendEvent(string eventName, IDictionary<string, object> data)
        {
        }

        public void StartTimedEvent(string eventName, IDictionary<string, object> data)
        {
        }

        public void EndTimedEvent(string eventName, IDictionary<string, object> data)
        {
        }
    }
}

/*
 * Declares the contract an analytics backend fulfils: initialization, attaching a user profile
 * with optional birth date and gender, sending named events with or without data, and timing
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Dramevio.AnalyticsSystem
{
    public interface IAnalyticsPresentation
    {
        void Init();
        void SetUserInfo(string id, string username, string email, string phone, DateTime? birthDate,
            Gender? gender);
        void SendEvent(string eventName);
        void SendEvent(string eventName, IDictionary<string, object> data);
        void StartTimedEvent(string eventName, IDictionary<string, object> data);
        void EndTimedEvent(string eventName, IDictionary<string, object> data);
    }
}

using System;
using Dramevio.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace Dramevio.PreSchool.Blocker
{
    /// <summary>The parent's daily play-time limit (ms; 0 or less: none) against today's play time, saved per user.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SessionBlocker
    {
        static SessionBlocker _instance;

        [JsonProperty]
        long _sessionBlockTime;
        [JsonProperty]
        long _playedTime;
        [JsonProperty]
        DateTime _playedDay;

        public static SessionBlocker Instance
        {
            get { return _instance ?? (_instance = Load()); }
        }

        public long SessionBlockTime
        {
            get { return _sessionBlockTime; }
            set { _sessionBlockTime = value; Save(); }
        }

        public bool CurrentSessionBlocked
        {
            get { return _sessionBlockTime > 0 && PlayedToday >= _sessionBlockTime; }
        }

        long PlayedToday
        {
            get { return _playedDay == DateTime.Today ? _playedTime : 0; }
        }

        public void AddCurrentSessionTime(long ms)
        {
            _playedTime = PlayedToday + ms;
            _playedDay = DateTime.Today;
            Save();
        }

        public void Clear()
        {
            _instance = null;
        }

        static string PrefsKey
        {
            get { return "SessionBlocker" + AppSettings.Instance.AuthSettings.UserID; }
        }

        static SessionBlocker Load()
        {
            string saved = PlayerPrefs.GetString(PrefsKey, string.Empty);
            return string.IsNullOrEmpty(saved) ? new SessionBlocker() : Common.Utils.Json.DeserializeFromString<SessionBlocker>(saved);
        }

        void Save()
        {
            PlayerPrefs.SetString(PrefsKey, Common.Utils.Json.SerializeToString(this, true));
            PlayerPrefs.Save();
        }
    }
}

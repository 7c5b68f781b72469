/*
 * Describes the SPID info reply: server hosts and settings in ServerInfoData, a language list read
 * from the capitalized "Languages" key, a demo user and two timeout values kept as strings. Fields
 * start as empty strings or new objects, so missing JSON keys yield empty values, not null.
 * ServerInfoData supports value comparison. Its Equals returns false for null, and otherwise true
 * only when all twelve string fields match, so two separately fetched configurations compare equal
 * when nothing in them changed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
    [Serializable]
    public class ServerInfoData : IEquatable<ServerInfoData>
    {
        public string Id = string.Empty;
        public string Name = string.Empty;
        public string Partner = string.Empty;
        public string apiHost = string.Empty;
        public string snsHost = string.Empty;
        public string defaultUserLanguage = string.Empty;
        public string isDefault = string.Empty;
        public string mediaHost = string.Empty;
        public string qasarHost = string.Empty;
        public string reportHost = string.Empty;
        public string qasarURL = string.Empty;
        public string videoHost = string.Empty;

        public bool Equals(ServerInfoData other)
        {
            if (other == null) return false;

            // String == compares content ordinally, so a difference in casing or a trailing space
            // makes two records unequal.
            return Id == other.Id && Name == other.Name && Partner == other.Partner && apiHost == other.apiHost && snsHost == other.snsHost && defaultUserLanguage == other.defaultUserLanguage && isDefault == other.isDefault && mediaHost == other.mediaHost && qasarHost == other.qasarHost && reportHost == other.reportHost && qasarURL == other.qasarURL && videoHost == other.videoHost;
        }
    }

    public class SpidInfoResponse : DataResponse
    {
        public class LanguageData
        {
            public string name = string.Empty;
            public string locale = string.Empty;
        }

        public class UserData
        {
            public string userId = string.Empty;
            public string userName = string.Empty;
        }

        public class TimeoutData
        {
            public string TIMEOUT_SINGLEWORD = string.Empty;
            public string TIMEOUT_MULTIWORD = string.Empty;
        }

        public override string ToString()
        {
            return Json.SerializeToString(this, true);
        }

        [JsonProperty("Languages")]
        public List<LanguageData> languages = new List<LanguageData>();
        public ServerInfoData serverInfo = new ServerInfoData();
        public UserData demoUser = new UserData();
        public TimeoutData timeout = new TimeoutData();
    }
}

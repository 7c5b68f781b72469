/*
 * Reads localization strings from the "localizationStrings" key into two levels of string-keyed
 * maps. Each leaf is a StringsData with its strings and a timestamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Localized strings response
    /// </summary>
    public class LocalizedStringsResponse : DataResponse
    {
        /// <summary>
        /// Required.Always makes a reply without "localizationStrings" fail to deserialize.
        /// </summary>
        [JsonProperty("localizationStrings", Required = Required.Always)]
        public Dictionary<string, Dictionary<string, StringsData>> localeDictionaryStringsData;

        #region Nested types

        /// <summary>
        /// One block of key-to-text strings with the timestamp the server sent for it.
        /// </summary>
        public class StringsData
        {
            public Dictionary<string, string> strings;
            public long                        timestamp;
        }

        #endregion
    }
}

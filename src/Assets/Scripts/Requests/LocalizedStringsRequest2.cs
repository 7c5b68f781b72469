/*
 * Requests localization strings through the second endpoint key. Feature ids here are already
 * strings and are joined with commas into a GET argument. The timestamp map is posted as JSON
 * under "getLocalizationStrings2", and the nested TimestepsPostData uses that key as its field
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Remote
{
    public class LocalizedStringsRequest2 : SyncRequest<LocalizedStringsResponse2>
    {
        #region Private fields

        private readonly TimestepsPostData _postData;
        private readonly string[]               _featureIds;

        #endregion

        #region Constructor

        public LocalizedStringsRequest2(TimestepsPostData postData, params string[] featureIds)
        {
            _postData = postData;
            // The array is stored as given; a caller that passes no ids gets an empty array from
            // params.
            _featureIds = featureIds;
        }

        #endregion

        #region Override methods

        /// <summary>
        ///     Feature ids have to be added to GET arguments
        /// </summary>
        public override Dictionary<string, string> CollectGetArgs()
        {
            var request = new Dictionary<string, string>(1);
            // No featureIds argument is added when the array is empty, so Substring(1) never runs
            // on an empty string.
            if (_featureIds.Length > 0)
            {
                // Ids are joined unchanged with a leading comma: "a" and "b" give ",a,b", and
                // Substring(1) makes it "a,b".
                string featureIds = _featureIds.Aggregate(string.Empty, (v, id) => v + ',' + id);
                request.Add("featureIds", featureIds.Substring(1));
            }
            return request;
        }

        public override Dictionary<string, string> CollectPostArgs()
        {
            var request = new Dictionary<string, string>(1);
            // Serialized on each call, so edits to the post data map before execution are
            // included.
            string post          = _postData.GetEncoded();

            // Example value: {"getLocalizationStrings2":{outerKey:{innerKey:timestamp}}}.
            request.Add("getLocalizationStrings2", post);
            return request;
        }

        #endregion

        #region Nested types

        public class TimestepsPostData
        {
            #region Constructors

            public TimestepsPostData()
            {
                // An empty map still serializes to a valid object.
                getLocalizationStrings2 = new Dictionary<string, Dictionary<string, long>>();
            }

            public TimestepsPostData(Dictionary<string, Dictionary<string, long>> localeStrings)
            {
                getLocalizationStrings2 = localeStrings;
            }

            #endregion Constructors

            #region Methods

            public string GetEncoded()
            {
                string request = Json.SerializeToString(this);
                return request;
            }

            #endregion Methods

            #region Fields

            /// <summary>
            /// The field name becomes the JSON key, and it must match the form key above.
            /// </summary>
            public Dictionary<string, Dictionary<string, long>> getLocalizationStrings2;

            #endregion Fields
        }

        #endregion
    }
}

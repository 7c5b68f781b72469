/*
 * Posts user feedback to the feedback service. The constructor fills in the user id, wraps the
 * given entries in a FeedbackReport and builds the full request URL. OnPreExecute then serializes
 * that report to JSON, logs it and attaches it as the "report" field of a form before the base
 * class runs.
 */
using System.Linq;
using Newtonsoft.Json;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Post user report
    /// </summary>
    public class FeedbackRequest : AppDataRequest<FeedbackResponse>
    {
        #region Constants

        /// <summary>
        /// The placeholders take spid, userId and apiVersion in that order; apiHost is prepended
        /// before formatting.
        /// </summary>
        private const string _FEEDBACK_URL_FORMAT = "/service/userFeedback.jsp?SPID={0}&UserId={1}&av={2}";

        #endregion Constants

        #region Private fields

        private readonly FeedbackReport _report;

        #endregion Private fields

        #region Constructor

        /// <summary>
        ///     Creates new Feedback request
        /// </summary>
        /// <param name="apiHost">api host</param>
        /// <param name="userId">user id int or guest00000000000000000000000000000000 id as string</param>
        /// <param name="spid">learning package id</param>
        /// <param name="apiVersion">api version</param>
        /// <param name="feedbacks">any amount of custom feedback reports</param>
        public FeedbackRequest(string apiHost, string userId, string spid, int apiVersion,
            params FeedbackData[] feedbacks) : base(string.Empty)
        {
            // A null or empty user id becomes "0", so the UserId query parameter always has a
            // value.
            if (string.IsNullOrEmpty(userId))
            {
                userId = "0";
            }

            // With no feedbacks passed, the params array is empty and the report carries an empty
            // list.
            _report = new FeedbackReport
            {
                userFeedbacks = feedbacks.ToList()
            };

            // Example: apiHost "H", spid "7", userId "42", apiVersion 3 gives
            // "H/service/userFeedback.jsp?SPID=7&UserId=42&av=3".
            RequestUrl = string.Format(apiHost + _FEEDBACK_URL_FORMAT, spid, userId, apiVersion);
        }

        #endregion Constructor

        #region Overrides

        /// <summary>
        ///     Prepare POST params
        /// </summary>
        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form            = new WWWForm();
            string dataSource    = Json.SerializeToString(_report);
            // Only the first entry's text is taken, and only for the log line; "none" is logged
            // when the list is empty.
            string contentSource = _report.userFeedbacks.Count > 0 ? _report.userFeedbacks[0].content : "none";

            Debug.Log(string.Format("Feedback Generated:\n{0}\n<color=green>{1}</color>", contentSource, dataSource));
            form.AddField("report", dataSource);
            // The form must be on the context before the base call so that the base request posts
            // it.
            context.wwwForm = form;

            return base.OnPreExecute(context);
        }

        #endregion Overrides
    }
}

/*
 * Shares a lesson report. The constructor serializes the given UserOutroJson to JSON, optionally
 * logs it, and stores it as base64 of its UTF-8 bytes. OnPreExecute posts that string in a form
 * field named "report" to apiHost plus /service/sharereport.jsp.
 */
using UnityEngine;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using Dramevio.Core;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    ///     Share user lesson report
    /// </summary>
    public class ShareReportRequest : AppDataRequest<ShareReportResponse>
    {
        #region Constants

        private const string URL = "/service/sharereport.jsp";

        private const string _POST_ID = "report";

        #endregion Constants

        #region Private fields

        private string _postData;

        #endregion Private fields

        #region Constructor

        public ShareReportRequest(string apiHost, UserOutroJson postData)
        {
            RequestUrl = apiHost + URL;
            // The report is encoded here, so changes to postData after construction are not sent.
            string dataSource = Json.SerializeToString(postData);
            // The raw JSON is logged only when network debugging is on in AppConfig.
            if(AppConfig.Instance.NetworkDebug)
                Debug.Log(dataSource);
            var    serilizedBytes = System.Text.Encoding.UTF8.GetBytes(dataSource);
            // Base64 turns the JSON into a plain ASCII string for the form field.
            string encodedData    = System.Convert.ToBase64String(serilizedBytes);

            _postData  = encodedData;
        }

        #endregion

        #region Override methods

        protected override DataRequestContext OnPreExecute(DataRequestContext context)
        {
            var form = new WWWForm();
            form.AddField(_POST_ID, _postData);
            Context.wwwForm = form;

            return base.OnPreExecute(context);
        }

        #endregion
    }

    /// <summary>
    ///     Share report response
    /// </summary>
    public class ShareReportResponse : DataResponse
    {
        /// <summary>
        /// Share session id and result text returned by the server.
        /// </summary>
        public string shareSessionId;
        public string Result;
    }
}

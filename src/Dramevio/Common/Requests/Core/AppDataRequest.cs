/*
 * Base for every HTTP request wrapper here, built on BestHTTP and run as Unity coroutines. A
 * subclass sets RequestUrl and may attach a form in OnPreExecute. Execute or ExecuteCoroutine then
 * marks the request Running, builds an HTTPRequest (POST with a form, GET without), starts a stall
 * watchdog and sends. OnRequestCompleted sorts the outcome into timeout, server-reported failure,
 * success or transport error and sets State and Error. OnPostExecute then raises OnResponseSuccess
 * or OnResponseFailure. The watchdog and the callback coordinate through _requestCompleted and
 * _wasTimeout.
 */
using System;
using System.Collections;
using BestHTTP;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Core
{
    using System.Text;

    /// <summary>
    /// TResponseType must be a reference type so Result can cast with as and yield null on a
    /// mismatch.
    /// </summary>
    public class AppDataRequest<TResponseType> : IAppDataRequest where TResponseType : class
    {
        /// <summary>
        /// Class that stores all the fields with get; and set; body. It's used as for Apps, and Network request context.
        /// </summary>
        protected class DataRequestContext
        {
            public string url { get; set; }

            public WWWForm wwwForm { get; set; }
        }

        /// <summary>
        /// BestHTTP's own limit is 20 seconds for the whole request. The 5-second internal value is
        /// a stall window checked by TimeoutCoroutine, not a total limit.
        /// </summary>
        private const float _BEST_HTTP_TIMEOUT = 20.0f;
        private const float _INTERNAL_TIMEOUT = 5.0f;
        private const long _MINIMAL_DOWNLOAD_SIZE = 1024L;

        public AppDataRequest(string requestUrl) : this()
        {
            RequestUrl = requestUrl;
        }

        /// <summary>
        /// Only creates the Context; a subclass calling this must set RequestUrl before executing,
        /// or building the Uri fails.
        /// </summary>
        protected AppDataRequest()
        {
            Context = new DataRequestContext();
        }

        public event OnResponseHandler OnResponseSuccess;
        public event OnResponseHandler OnResponseFailure;

        protected DataRequestContext Context { get; private set; }

        /// <summary>
        /// Web Call Data class: concentrating request body, error, state elements.
        /// </summary>
        private HTTPRequest RequestImpl { get; set; }

        /// <summary>
        /// Error is cleared to null when a run starts and set again on completion; on success it is
        /// an empty DataError of type None rather than null.
        /// </summary>
        public DataError Error { get; private set; }
        public RequestState State { get; private set; }
        public object Response { get; private set; }
        protected string RawResponse { get; private set; }

        public TResponseType Result { get { return Response as TResponseType; } }

        /// <summary>
        /// Debug purpose - shows URL with all the strings and request body content as a string containing key-value pairs
        /// </summary>
        public string FullRequestUrl
        {
            get
            {
                // The form body is decoded as UTF-8 and appended after a space; GET requests show
                // only the URL.
                var url = Context.url;
                if (Context.wwwForm != null && Context.wwwForm.data != null)
                    url += " " + Encoding.UTF8.GetString(Context.wwwForm.data);
                return url;
            }
        }

        /// <summary>
        /// Abstract way of getting an URL from any request
        /// </summary>
        protected string RequestUrl
        {
            get => Context.url;
            set => Context.url = value;
        }

        public long Downloaded
        {
            get
            {
                if (RequestImpl == null) return 0L;
                // While running, each read returns only the bytes received since the previous read
                // and moves the baseline. Totals of 3000 and then 5000 bytes therefore read as
                // 3000 and then 2000. Two callers polling this would split the increments between
                // them.
                if (State == RequestState.Running)
                {
                    if (RequestImpl.DownloadLength < 1L) return 0L;
                    var bytesForThisPeriod = RequestImpl.Downloaded - _prevDownloadedSize;
                    _prevDownloadedSize = RequestImpl.Downloaded;
                    return bytesForThisPeriod;
                }

                // After a run ends, a Processed request reports its full total and an Idle one
                // reports 0.
                return State == RequestState.Idle ? 0L : RequestImpl.Downloaded;
            }
        }

        public void Execute()
        {
            // A second Execute while Running is ignored. The flags are reset before starting so
            // that a previous timeout does not leak into this run.
            if (State == RequestState.Running)
                return;

            _requestCompleted = false;
            _wasTimeout = false;

            CoroutinesManager.Async(ExecuteCoroutine());
        }

        public IEnumerator Join()
        {
            while (State == RequestState.Running)
                yield return new WaitForEndOfFrame();
        }

        public virtual IEnumerator ExecuteCoroutine()
        {
            // If a run is already going, this waits for it to finish through Join instead of
            // sending again.
            if (State == RequestState.Running)
            {
                yield return CoroutinesManager.Async(Join());

                yield break;
            }

            Error = null;
            State = RequestState.Running;

            // OnPreExecute must run before InitializeRequestImpl, because the form it attaches
            // decides GET versus POST and the URL it may change feeds the Uri.
            Context = OnPreExecute(Context);
            InitializeRequestImpl();
            // The watchdog is started without being awaited; only the send is yielded on, so this
            // coroutine ends when BestHTTP's Send coroutine ends.
            CoroutinesManager.Async(TimeoutCoroutine());
            yield return CoroutinesManager.Async(RequestImpl.Send());
        }

        public void Abort()
        {
            // The underlying abort is attempted only while Running, and a NotImplementedException
            // from it is ignored. State becomes Idle in every case, so OnRequestCompleted drops
            // any later response unless it came from a watchdog timeout.
            if (State == RequestState.Running)
            {
                try
                {
                    RequestImpl.Abort();
                }
                catch (NotImplementedException)
                {
                    // nothing
                }
            }

            State = RequestState.Idle;
        }

        private void InitializeRequestImpl()
        {
            // if the wwwForm is set, it's post request; otherwise it's a GET one. simple, right?
            var requestType = Context.wwwForm != null ? HTTPMethods.Post : HTTPMethods.Get;
            // RequestUrl must be an absolute URI string, since it goes straight into new Uri.
            RequestImpl = new HTTPRequest(
                                          new Uri(RequestUrl),
                                          requestType,
                                          OnRequestCompleted)
                          {
                              Timeout = TimeSpan.FromSeconds(_BEST_HTTP_TIMEOUT)
                          };
            if (requestType == HTTPMethods.Post)
                RequestImpl.SetFields(Context.wwwForm);
        }

        /// <summary>
        /// Runs once per frame. Each time 5 seconds of Time.time pass, it compares the downloaded
        /// total with the total at the start of that window. If nothing arrived in the first 5
        /// seconds, Downloaded is still 0, equal to the starting 0, so the request is aborted as
        /// timed out. If 800 bytes had arrived, the baseline moves to 800 and the next check comes
        /// about 5 seconds later.
        /// </summary>
        private IEnumerator TimeoutCoroutine()
        {
            var timeoutStartTime = Time.time;
            var prevBytesDownloaded = 0L;

            while (!_requestCompleted)
            {
                // if exceeded local time...
                if (Time.time - timeoutStartTime > _INTERNAL_TIMEOUT)
                {
                    if (prevBytesDownloaded == RequestImpl.Downloaded)
                    {
                        // _wasTimeout is set before Abort so OnRequestCompleted still handles the
                        // response even though Abort sets State to Idle.
                        _wasTimeout = true;
                        Abort();
                        Debug.LogWarning(string.Format("Request {0} timeout", RequestImpl.Uri));
                    }

                    timeoutStartTime = Time.time;
                    prevBytesDownloaded = RequestImpl.Downloaded;
                }

                yield return true;
            }
        }

        private void OnRequestCompleted(HTTPRequest request, HTTPResponse response)
        {
            // Set first so the watchdog loop stops even when this callback returns early below.
            _requestCompleted = true;

            if (State != RequestState.Running && !_wasTimeout)
            {
                Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);

                return;
            }

            // A watchdog timeout becomes a ConnectionError; State is already Idle from Abort.
            if (_wasTimeout)
                Error = new DataError(DataErrorType.ConnectionError, string.Format("Web request timeout"));
            else if (request.Exception == null && response != null && response.IsSuccess)
            {
                RawResponse = response.DataAsText;

                /**
                 * Big shit!
                 * We are always getting a success from the server, even if an exception was thrown by the server
                 * To process this kind of behaviour, we are trying to deserialize a response to check the result field inside the stream
                 * If we are getting a success, we deserialize to the expected response type and call OnRequestSuccess.
                 */
                // deserializing only, for peeking result and error types
                DataResponse peekResponse = null;
                try
                {
                    // The body is first read as the base DataResponse only to check result. A
                    // parse failure is swallowed and leaves peekResponse null, which is treated as
                    // a non-failure.
                    peekResponse = Utils.Json.DeserializeFromString<DataResponse>(RawResponse);
                }
                catch (Exception) { }

                // Only fail (2) and failed (3) count as server failures. none, which an absent
                // result field gives, and success both continue to full deserialization.
                if (peekResponse != null &&
                    (peekResponse.result == DataResponse.ResponseResults.fail ||
                     peekResponse.result == DataResponse.ResponseResults.failed))
                {
                    Error = new DataError(
                                          DataErrorType.ServerResponseError,
                                          string.Format("Server processing failed!\n{0}", RawResponse));

                    State = RequestState.Idle;
                }
                else
                {
                    if (AppConfig.Instance.NetworkDebug)
                        Debug.Log($"<color=blue>{RequestUrl} successfully executed</color>");


                    // OnRequestSuccess occasionally thrown an app exception.
                    // It's a birsadistic thingy to keep the web request safe
                    try
                    {
                        // If full deserialization throws, the run is still Processed with a null
                        // Response, so success handlers must accept null.
                        Response = Utils.Json.DeserializeFromString(RawResponse, typeof(TResponseType));
                        Error = new DataError();
                        State = RequestState.Processed;
                    }
                    catch (Exception)
                    {
                        Response = null;
                        Debug.Log(string.Format("No updates for {0}", typeof(TResponseType).Name));
                        Error = new DataError();
                        State = RequestState.Processed;
                    }
                }

                if (AppConfig.Instance.NetworkDebug)
                    Debug.Log("response.DataAsText:\n" + RawResponse.Trim());
            }
            else
            {
                // Transport failures are classified in order: an exception on the request first,
                // then a non-success status code, then any other case, which is reported with the
                // request's state.
                if (request.Exception != null)
                    Error = new DataError(
                                          DataErrorType.ServerError,
                                          request.Exception.Message + " " + RequestUrl);
                else if (response != null && !response.IsSuccess)
                    Error = new DataError(
                                          DataErrorType.ServerError,
                                          string.Format("Server error: - {0}! Url - {1}", response.StatusCode, RequestUrl));
                else
                    Error = new DataError(
                                          DataErrorType.ConnectionError,
                                          string.Format("Server connection error - {0}! Url - {1}", request.State, RequestUrl));

                State = RequestState.Idle;
            }

            OnPostExecute(Response);
        }

        /// <summary>
        ///  Used for pre-execute request actions.
        /// </summary>        
        protected virtual DataRequestContext OnPreExecute(DataRequestContext context)
        {
            return context;
        }

        /// <summary>
        /// Entry point for all the post-execute actions.
        /// </summary>
        protected virtual void OnPostExecute(object response)
        {
            // A Processed run with no success subscriber ends silently. If a success handler
            // throws, its exception becomes an InternalHandlerError, State goes Idle, and the
            // failure handlers are then called with that error.
            if (State == RequestState.Processed)
            {
                if (OnResponseSuccess == null) return;
                try
                {
                    OnResponseSuccess(this, response);
                }
                catch (Exception exc)
                {
                    Error = new DataError(
                                          DataErrorType.InternalHandlerError,
                                          "OnResponseSuccess handler throw an exception!\n" + exc.Message + "\n" + exc.StackTrace);

                    Debug.LogWarning(Error);
                    State = RequestState.Idle;

                    OnFail();
                }
            }
            else
            {
                OnFail();
            }
        }

        /// <summary>
        /// With no failure subscriber the error is only logged. A throwing failure handler has its
        /// exception turned into an InternalFailError, which is logged and not rethrown.
        /// </summary>
        private void OnFail()
        {
            if (OnResponseFailure == null)
            {
                Debug.LogError(Error);
                return;
            }

            try
            {
                OnResponseFailure(this, Error);
            }
            catch (Exception exc)
            {
                Error = new DataError(
                                      DataErrorType.InternalFailError,
                                      "OnResponseFailure handler throw an exception!\n" + exc.Message);
                Debug.LogError(Error);
            }
        }

        /// <summary>
        /// For subclasses that produce a result themselves: sets Response and raises the success
        /// event directly, without changing State or catching handler exceptions.
        /// </summary>
        protected void FireOnResponseSuccess(object response)
        {
            Response = response;

            if (OnResponseSuccess != null)
                OnResponseSuccess(this, response);
        }


        protected void FireOnResponseFailure()
        {
            Response = null;

            if (OnResponseFailure != null)
                OnResponseFailure(this, Error);
        }

        protected static string UrlEncode(string data)
        {
            return WWW.EscapeURL(data);
        }

        #region Safety additions

        /// <summary>
        /// _requestCompleted is written by OnRequestCompleted and read by the watchdog loop.
        /// _wasTimeout marks an abort made by the watchdog. _prevDownloadedSize is the baseline for
        /// the increments Downloaded returns.
        /// </summary>
        private bool _requestCompleted;
        private bool _wasTimeout;
        private long _prevDownloadedSize;

        #endregion
    }
}

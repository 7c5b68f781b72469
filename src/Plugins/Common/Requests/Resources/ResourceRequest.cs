/*
 * Downloads a resource over HTTP with BestHTTP in one of two modes chosen by the constructor. One
 * is a plain GET whose body ends up in Response. The other is a streamed, resumable download
 * written to the cache path plus ".part" and moved to the cache path when complete. Execute starts
 * a stall watchdog and the send coroutine, and the BestHTTP callback then updates State, Error and
 * the resume fields before reporting through OnPostExecute. After a streamed failure that leaves
 * data on disk, calling Execute again resumes with a Range header from the saved offset.
 */
using System;
using System.Collections;
using System.IO;
using BestHTTP;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Resources
{
    public class ResourceRequest : IAppDataRequest, IDisposable
    {
        /// <summary>
        /// Seconds between watchdog checks; a request is aborted only if no bytes arrived during a
        /// whole interval.
        /// </summary>
        private const float _INTERNAL_TIMEOUT = 5f;
        /// <summary>
        /// Size in bytes of each fragment BestHTTP hands to OnRequestPartCompleted.
        /// </summary>
        private const int _PARTIAL_CHUNK_SIZE = 1024 * 1024;
        private const string _PARTIAL_SUFFIX = ".part";
        /// <summary>
        /// HTTP 416 Range Not Satisfiable, the answer when the saved offset lies outside the
        /// resource.
        /// </summary>
        private const int _BAD_RANGE_HEADER = 416;
        private const long _MINIMAL_DOWNLOAD_SIZE = 1024;

        /// <summary>
        /// True when the next attempt must continue from _downloadOffset by sending a Range header.
        /// </summary>
        protected bool _isReloading;
        /// <summary>
        /// Bytes already written to the partial file, counting earlier attempts; it is also the
        /// start of the requested range.
        /// </summary>
        protected long _downloadOffset;

        /// <summary>
        /// Total size for the current response: the range's ContentLength when the answer has a
        /// range, otherwise the request's DownloadLength.
        /// </summary>
        protected long _downloadLength;
        protected readonly string _streamingCachePath;

        /// <summary>
        /// Downloaded counter seen at the last read of Downloaded, so each read returns only new
        /// bytes.
        /// </summary>
        private long _prevDownloadedSize;

        private bool _requestCompleted;
        /// <summary>
        /// Lets OnRequestCompleted still report a watchdog abort, which has already put State back
        /// to Idle.
        /// </summary>
        private bool _wasTimeout;

        /// <summary>
        /// When eTag is given, a response carrying a different ETag discards the partial data and
        /// restarts.
        /// </summary>
        public ResourceRequest(string requestUrl, string streamingCachePath, string eTag = null)
        {
            ETag = eTag;
            _isReloading = false;
            _downloadOffset = 0;
            _streamingCachePath = streamingCachePath;

            IsStreaming = true;
            RequestUrl = requestUrl;
        }

        public ResourceRequest(string requestUrl)
        {
            IsStreaming = false;
            RequestUrl = requestUrl;
        }

        public event OnResponseHandler OnResponseSuccess;
        public event OnResponseHandler OnResponseFailure;

        protected HTTPRequest RequestImpl { get; set; }
        public bool IsStreaming { get; protected set; }

        public DataError Error { get; private set; }
        public RequestState State { get; private set; }

        public byte[] Data
        {
            get { return Response as byte[]; }
        }

        public object Response { get; private set; }
        public HTTPResponse HttpResponse { get; private set; }
        public string ETag { get; private set; }
        protected string RequestUrl { get; set; }

        public float Progress
        {
            // In streaming mode the ratio is bytes on disk over the known total, so a resumed
            // download starts at its saved share; for example, 400 of 1000 bytes gives 0.4. While
            // those fields are 0, the live request counters are used instead. Outside streaming
            // mode, a failed response reads 0 and a finished request reads 1.
            get
            {
                if (IsStreaming)
                {
                    if (State == RequestState.Idle && !_isReloading)
                    {
                        return 0;
                    }

                    if (RequestImpl == null)
                    {
                        return 0;
                    }

                    long fileSize = _downloadLength != 0
                        ? _downloadLength
                        : RequestImpl.DownloadLength;
                    if (fileSize < 1)
                    {
                        return 0f;
                    }

                    long downloaded = _downloadOffset != 0
                        ? _downloadOffset
                        : RequestImpl.Downloaded;

                    return (float)downloaded / fileSize;
                }

                if (RequestImpl != null && RequestImpl.Response != null && !RequestImpl.Response.IsSuccess)
                {
                    return 0;
                }

                if (State == RequestState.Running && RequestImpl != null)
                {
                    if (RequestImpl.DownloadLength < 1)
                    {
                        return 0f;
                    }

                    return (float)RequestImpl.Downloaded / RequestImpl.DownloadLength;
                }

                return State == RequestState.Idle ? 0 : 1;
            }
        }

        public long Downloaded
        {
            // Reading this changes state: each read returns only the bytes received since the
            // previous read. For example, counters of 300 and then 500 give 300 and then 200. The
            // baseline resets when a new HTTPRequest is built.
            get
            {
                if (RequestImpl == null || State != RequestState.Running)
                {
                    return 0L;
                }

                if (RequestImpl.DownloadLength < 1)
                {
                    return 0L;
                }

                var result = RequestImpl.Downloaded - _prevDownloadedSize;
                _prevDownloadedSize = RequestImpl.Downloaded;
                return result;
            }
        }


        public void Execute()
        {
            // Ignored unless Idle. StartCoroutine runs ExecuteCoroutine up to its first yield at
            // once, so RequestImpl exists before the watchdog first reads it after five seconds.
            if (State != RequestState.Idle)
            {
                return;
            }

            _requestCompleted = false;
            _wasTimeout = false;
            CoroutinesManager.Async(TimeoutCoroutine());
            CoroutinesManager.Async(ExecuteCoroutine());
        }

        public IEnumerator Join()
        {
            while (State == RequestState.Running)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        public virtual IEnumerator ExecuteCoroutine()
        {
            if (State != RequestState.Idle)
            {
                // A caller on a busy request waits for the running attempt instead of sending
                // again.
                yield return CoroutinesManager.Async(Join());
                yield break;
            }

            Error = null;
            string partialCache = _streamingCachePath + _PARTIAL_SUFFIX;
            // On a first attempt, a partial file left by an earlier session marks the request as
            // resuming, with the file length as the offset. When _isReloading is already set, the
            // offset kept in memory is used instead.
            if (File.Exists(partialCache) && !_isReloading)
            {
                _isReloading = true;
                using (FileStream stream = File.OpenRead(partialCache))
                {
                    _downloadOffset = (int)stream.Length;
                }
            }

            State = RequestState.Running;
            InitializeRequestImpl();
            yield return CoroutinesManager.Async(RequestImpl.Send());
        }

        private void InitializeRequestImpl()
        {
            if (!IsStreaming)
            {
                RequestImpl = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Get, OnRequestCompleted);
            }
            else
            {
                RequestImpl = new HTTPRequest(new Uri(RequestUrl), HTTPMethods.Get, OnRequestPartCompleted);
                RequestImpl.UseStreaming = true;
                RequestImpl.StreamFragmentSize = _PARTIAL_CHUNK_SIZE;
                if (_isReloading)
                {
                    // Open-ended range: an offset of 4096 asks for "bytes=4096-", everything from
                    // that byte on.
                    RequestImpl.SetHeader("Range", string.Format("bytes={0}-", _downloadOffset));
                }
            }

            _prevDownloadedSize = 0;
        }

        /// <summary>
        /// After each five-second window, compares Downloaded with the value from the previous
        /// check; equal values mean a stall. In streaming mode the watchdog reports the timeout
        /// itself. Otherwise Abort ends the loop through _requestCompleted and the report is left
        /// to OnRequestCompleted.
        /// </summary>
        private IEnumerator TimeoutCoroutine()
        {
            float timeoutStartTime = Time.time;
            long prevBytesDownloaded = 0L;
            while (!_requestCompleted)
            {
                if (Time.time - timeoutStartTime > _INTERNAL_TIMEOUT)
                {
                    if (prevBytesDownloaded == RequestImpl.Downloaded)
                    {
                        _wasTimeout = true;
                        Abort();
                        Debug.LogWarning(string.Format("Request {0} timeout", RequestImpl.Uri));
                        if (IsStreaming)
                        {
                            Error = new DataError(DataErrorType.ConnectionError, "Web request timeout");
                            OnPostExecute(null);
                            yield break;
                        }
                    }

                    timeoutStartTime = Time.time;
                    prevBytesDownloaded = RequestImpl.Downloaded;
                }

                yield return true;
            }
        }

        public void Abort()
        {
            // Leaves the request Idle and completed even when it was not running. A
            // NotImplementedException from the BestHTTP abort is swallowed.
            if (State == RequestState.Running)
            {
                try
                {
                    RequestImpl.Abort();
                }
                catch (NotImplementedException)
                {
                }
            }

            this.State = RequestState.Idle;
            _requestCompleted = true;
        }

        public void Dispose()
        {
            ClearTempCache();
        }

        public void ClearTempCache()
        {
            // Deletes only the ".part" file; a finished download at the cache path stays.
            string partialCache = _streamingCachePath + _PARTIAL_SUFFIX;
            if (File.Exists(partialCache))
            {
                File.Delete(partialCache);
            }
        }

        private void OnRequestPartCompleted(HTTPRequest originalRequest, HTTPResponse response)
        {
            // Callbacks that arrive after an abort, timeout or completion are dropped.
            if (State != RequestState.Running)
            {
                Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);
                return;
            }

            if (originalRequest.Exception != null)
            {
                this.Error = new DataError(DataErrorType.ServerError, originalRequest.Exception.Message);
                Debug.LogError(this.Error);
                // Keeping _isReloading when bytes exist lets the next Execute resume instead of
                // starting over.
                if (_downloadOffset > 0)
                {
                    _isReloading = true;
                }

                State = RequestState.Idle;
                _requestCompleted = true;
                OnPostExecute(null);
                return;
            }

            if (response == null)
            {
                this.Error = new DataError();
                State = RequestState.Idle;
                _requestCompleted = true;
                if (_downloadOffset > 0)
                {
                    _isReloading = true;
                }

                OnPostExecute(null);
                return;
            }

            if (!response.IsSuccess)
            {
                this.Error = new DataError(DataErrorType.ServerError,
                    string.Format("Server error: - {0}! Url - {1}", response.StatusCode, RequestUrl));
                State = RequestState.Idle;
                _requestCompleted = true;
                // A 416 means the saved offset no longer fits the resource, so the partial file is
                // dropped and the next attempt starts from 0. For other errors, resuming depends
                // on whether bytes remain.
                if (response.StatusCode == _BAD_RANGE_HEADER)
                {
                    ClearTempCache();
                    _downloadOffset = 0;
                }

                _isReloading = _downloadOffset > 0;
                OnPostExecute(null);
                return;
            }

            if (response.HasHeader("ETag"))
            {
                string responseEtag = response.GetFirstHeaderValue("ETag");
                // A different ETag means the server's copy changed after the partial data was
                // saved, so those bytes cannot be continued. The new ETag is kept so the restart
                // accepts it.
                if (!string.IsNullOrEmpty(ETag) && ETag != responseEtag)
                {
                    this.Error = new DataError(DataErrorType.ServerResponseError,
                        "Resource consistency broken! Reloading!\n" + RequestUrl);
                    Debug.Log(this.Error);
                    RequestImpl.Abort();
                    ETag = responseEtag;
                    ClearTempCache();
                    _downloadOffset = 0;
                    _isReloading = false;
                    OnPostExecute(null);
                    return;
                }

                ETag = responseEtag;
            }

            HTTPRange range = response.GetRange();
            // No range in the answer to a Range request means the full body is coming, so the
            // partial file is removed to avoid duplicating the saved bytes.
            if (_isReloading && range == null)
            {
                Debug.Log("No partial support! Reloading full");
                ClearTempCache();
                _downloadOffset = 0;
                _isReloading = false;
            }

            _downloadLength = range == null
                ? RequestImpl.DownloadLength
                : range.ContentLength;

            try
            {
                string directoryPath = Path.GetDirectoryName(_streamingCachePath + _PARTIAL_SUFFIX);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                var chunkAray = response.GetStreamedFragments();

                if (chunkAray == null)
                {
                    return;
                }

                // Append mode lets resumed data continue the existing partial file.
                using (FileStream fileOutput = new FileStream(_streamingCachePath + _PARTIAL_SUFFIX, FileMode.Append))
                {
                    foreach (var chunk in chunkAray)
                    {
                        fileOutput.Write(chunk, 0, chunk.Length);
                        _downloadOffset += chunk.Length;
                        _downloadLength = range == null
                            ? RequestImpl.DownloadLength
                            : range.ContentLength;
                    }
                }


                if (response.IsStreamingFinished)
                {
                    Debug.Log("Download finished!");
                    _requestCompleted = true;
                    File.Move(_streamingCachePath + _PARTIAL_SUFFIX, _streamingCachePath);
                    HttpResponse = response;
                    State = RequestState.Processed;

                    // Streaming success stores true rather than bytes, so Data returns null here
                    // and the content sits in the file at the cache path.
                    Response = true;
                    OnPostExecute(Response);
                }
            }
            catch (Exception e)
            {
                // A file error fails the attempt but keeps the resume data for the next Execute.
                this.Error = new DataError(DataErrorType.InternalHandlerError,
                    "Partial download caching failed!\n" + RequestUrl + "\n" + e.Message);
                Debug.LogError(this.Error.error);
                State = RequestState.Idle;
                _requestCompleted = true;
                if (_downloadOffset > 0)
                {
                    _isReloading = true;
                }

                OnPostExecute(null);
            }
        }

        private void OnRequestCompleted(HTTPRequest originalRequest, HTTPResponse response)
        {
            // Set first so the watchdog loop stops, whichever branch follows.
            _requestCompleted = true;
            // A timeout has already set State to Idle through Abort, so _wasTimeout lets that
            // callback still produce the timeout error.
            if (State != RequestState.Running && !_wasTimeout)
            {
                Debug.Log("Received response but already processed or aborted!\n" + RequestUrl);
                return;
            }

            State = RequestState.Idle;
            if (_wasTimeout)
            {
                Error = new DataError(DataErrorType.ConnectionError, string.Format("Web request timeout"));
            }
            else if (originalRequest.Exception == null && response != null && response.IsSuccess)
            {
                Debug.Log("<color=blue>" + RequestUrl + " successfully executed</color>");
                HttpResponse = response;
                Response = response.Data;
                State = RequestState.Processed;
            }
            else if (originalRequest.Exception != null)
            {
                Debug.Log("<color=red>Cant get " + RequestUrl + "</color>");
                this.Error = new DataError(DataErrorType.ServerError, originalRequest.Exception.Message);
                Debug.LogError(this.Error);
            }
            else if (response != null && !response.IsSuccess)
            {
                Error = new DataError(DataErrorType.ServerError,
                    String.Format("Server error: - {0}! Url - {1}", response.StatusCode, RequestUrl));
            }
            else
            {
                Error = new DataError(DataErrorType.ConnectionError,
                    string.Format("Server connection error - {0}! Url - {1}", originalRequest.State, RequestUrl));
            }

            // Only the success branch sets Response here.
            OnPostExecute(Response);
            return;
        }

        protected virtual void OnPostExecute(object response)
        {
            // A non-null response means success, and with no success listener the result is
            // dropped silently. A throwing success handler puts the request back to Idle and also
            // runs the failure path, so one attempt can reach both listeners.
            if (response != null)
            {
                if (OnResponseSuccess == null)
                {
                    return;
                }

                try
                {
                    OnResponseSuccess(this, response);
                }
                catch (Exception e)
                {
                    this.Error = new DataError(DataErrorType.InternalHandlerError,
                        "Internal handler exception!\n" + e.Message + "\n" + e.StackTrace);
                    Debug.LogWarning(Error);
                    State = RequestState.Idle;
                    OnFail();
                }

                return;
            }

            OnFail();
        }

        private void OnFail()
        {
            // Without a failure listener the error is only logged. An exception from the listener
            // replaces Error and is not rethrown.
            if (OnResponseFailure == null)
            {
                Debug.LogError(this.Error);
                return;
            }

            try
            {
                OnResponseFailure(this, this.Error);
            }
            catch (Exception e)
            {
                this.Error = new DataError(DataErrorType.InternalFailError,
                    "Internal handler exception!\n" + e.Message);
                Debug.LogError(Error);
            }
        }
    }
}

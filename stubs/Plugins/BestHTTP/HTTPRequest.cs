// Stand-in for BestHTTP.HTTPRequest (BestHTTP asset): Send() runs the request on HttpClient (which honours http_proxy);
// as a coroutine it yields until the answer is in, then calls back on the main thread.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPRequest : IEnumerator
	{
		private readonly OnRequestFinishedDelegate _callback;
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private WWWForm _form;
		private Task<HTTPResponse> _task;
		private long _downloaded;
		private long _downloadLength;
		private bool _done;

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			_callback = callback;
			Timeout = TimeSpan.FromSeconds(60);
		}

		public Uri Uri { get; private set; }

		public HTTPMethods MethodType { get; private set; }

		public TimeSpan Timeout { get; set; }

		public HTTPRequestStates State { get; private set; }

		public HTTPResponse Response { get; private set; }

		public Exception Exception { get; private set; }

		public long Downloaded { get { return Interlocked.Read(ref _downloaded); } }

		public long DownloadLength { get { return Interlocked.Read(ref _downloadLength); } }

		// Streaming: the stand-in hands the whole body over at the end, cut into fragments of this size.
		public bool UseStreaming { get; set; }

		public int StreamFragmentSize { get; set; } = 4096;

		private readonly System.Collections.Generic.Dictionary<string, string> _headers = new System.Collections.Generic.Dictionary<string, string>();

		public void SetHeader(string name, string value)
		{
			_headers[name] = value;
		}

		public void SetFields(WWWForm wwwForm)
		{
			_form = wwwForm;
		}

		public HTTPRequest Send()
		{
			if (State != HTTPRequestStates.Initial)
				return this;
			State = HTTPRequestStates.Processing;
			_cancel.CancelAfter(Timeout);
			_task = Run();
			return this;
		}

		public void Abort()
		{
			if (State != HTTPRequestStates.Processing)
				return;
			State = HTTPRequestStates.Aborted;
			_cancel.Cancel();
		}

		private async Task<HTTPResponse> Run()
		{
			var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			if (_form != null)
			{
				message.Content = new ByteArrayContent(_form.data);
				foreach (var header in _form.headers)
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			foreach (var header in _headers)
				message.Headers.TryAddWithoutValidation(header.Key, header.Value);
			using (var answer = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
			{
				Interlocked.Exchange(ref _downloadLength, answer.Content.Headers.ContentLength ?? 0);
				var body = new System.IO.MemoryStream();
				var stream = await answer.Content.ReadAsStreamAsync(_cancel.Token);
				var buffer = new byte[16384];
				int read;
				while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
				{
					body.Write(buffer, 0, read);
					Interlocked.Add(ref _downloaded, read);
				}
				var headers = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var header in System.Linq.Enumerable.Concat(answer.Headers, answer.Content.Headers))
					headers[header.Key] = string.Join(",", header.Value);
				return new HTTPResponse((int)answer.StatusCode, body.ToArray(), headers, UseStreaming ? StreamFragmentSize : 0);
			}
		}

		/// <summary>Polled by the coroutine that yields this request: false once the callback has run.</summary>
		public bool MoveNext()
		{
			if (_task == null || _done)
				return false;
			if (!_task.IsCompleted)
				return true;
			_done = true;
			if (_task.IsCompletedSuccessfully)
			{
				Response = _task.Result;
				State = HTTPRequestStates.Finished;
			}
			else if (State != HTTPRequestStates.Aborted)
			{
				State = _task.IsCanceled ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
				if (!_task.IsCanceled)
					Exception = _task.Exception.GetBaseException();
			}
			if (_callback != null)
				_callback(this, Response);
			return false;
		}

		public object Current { get { return null; } }

		public void Reset()
		{
		}
	}
}

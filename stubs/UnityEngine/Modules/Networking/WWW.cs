// Stand-in for UnityEngine.WWW (Unity engine): fetches a URL (file:// read at once; http(s) through HttpClient in the
// background); yield it to wait; text/bytes wait for the answer if it is not in yet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient _client = new HttpClient();

		private readonly string _url;
		private readonly Task _task;
		private byte[] _bytes;
		private string _error;
		private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				_error = "<url> malformed";
				_task = Task.CompletedTask;
				return;
			}
			if (uri.IsFile)
			{
				ReadFile(uri.LocalPath);
				_task = Task.CompletedTask;
				return;
			}
			_task = Fetch(uri, postData, headers);
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }

		public string error { get { Wait(); return _error; } }
		public byte[] bytes { get { Wait(); return _bytes ?? new byte[0]; } }
		public int bytesDownloaded { get { return _bytes == null ? 0 : _bytes.Length; } }
		public string text { get { Wait(); return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); } }
		public Dictionary<string, string> responseHeaders { get { Wait(); return _responseHeaders; } }

		public Texture2D texture
		{
			get
			{
				var texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				return texture;
			}
		}

		public AudioClip GetAudioClip() { return GetAudioClip(true, false); }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }

		// WAV data is decoded; other formats give an empty clip named after the URL.
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			byte[] data = bytes;
			Uri uri;
			string name = Path.GetFileNameWithoutExtension(Uri.TryCreate(_url, UriKind.Absolute, out uri) ? uri.LocalPath : _url ?? "");
			try
			{
				int rate, channels;
				float[] samples = WavReader.Decode(data, out rate, out channels);
				AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
				clip.SetData(samples, 0);
				return clip;
			}
			catch (Exception)
			{
				AudioClip clip = new AudioClip();
				clip.name = name;
				return clip;
			}
		}

		public void Dispose() { }

		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			return EscapeURL(s);
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlDecode(s);
		}

		private void Wait()
		{
			try
			{
				_task.Wait();
			}
			catch (AggregateException)
			{
			}
		}

		private void ReadFile(string path)
		{
			try
			{
				_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				_error = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		private async Task Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var header in response.Headers)
						responseHeaders[header.Key] = string.Join(", ", header.Value);
					foreach (var header in response.Content.Headers)
						responseHeaders[header.Key] = string.Join(", ", header.Value);
					_responseHeaders = responseHeaders;
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}
	}
}

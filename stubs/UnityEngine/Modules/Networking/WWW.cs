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

		// WAV data is decoded; MP3 gives a silent clip as long as its frames; other formats an empty clip named after the URL.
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
				AudioClip clip = Mp3(data, name) ?? new AudioClip();
				clip.name = name;
				return clip;
			}
		}

		// MPEG-1 Layer III frames (1152 samples each), counted from their headers.
		private static AudioClip Mp3(byte[] data, string name)
		{
			int[] kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
			int[] rates = { 44100, 48000, 32000 };
			int frames = 0, rate = 0;
			for (int i = 0; data != null && i + 4 <= data.Length && data[i] == 0xFF && (data[i + 1] & 0xFE) == 0xFA; frames++)
			{
				int b = data[i + 2] >> 4, r = (data[i + 2] >> 2) & 3;
				if (b == 0 || b == 15 || r == 3) break;
				rate = rates[r];
				i += 144000 * kbps[b] / rate + ((data[i + 2] >> 1) & 1);
			}
			return frames == 0 ? null : AudioClip.Create(name, frames * 1152, 1, rate, false);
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

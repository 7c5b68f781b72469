// Stand-in for BestHTTP.HTTPResponse (BestHTTP asset): status and body of a finished request.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		private readonly Dictionary<string, string> _headers;
		private readonly int _fragmentSize;

		internal HTTPResponse(int statusCode, byte[] data, Dictionary<string, string> headers = null, int fragmentSize = 0)
		{
			StatusCode = statusCode;
			Data = data;
			_headers = headers ?? new Dictionary<string, string>();
			_fragmentSize = fragmentSize;
		}

		public bool HasHeader(string name)
		{
			return _headers.ContainsKey(name);
		}

		public string GetFirstHeaderValue(string name)
		{
			string value;
			return _headers.TryGetValue(name, out value) ? value.Split(',')[0].Trim() : null;
		}

		/// <summary>The Content-Range of a partial answer ("bytes first-last/length"), or null.</summary>
		public HTTPRange GetRange()
		{
			var value = GetFirstHeaderValue("Content-Range");
			if (value == null || !value.StartsWith("bytes "))
				return null;
			var length = value.Substring(value.IndexOf('/') + 1);
			return new HTTPRange { ContentLength = length == "*" ? -1 : long.Parse(length) };
		}

		/// <summary>A streamed answer's body in fragments; the stand-in delivers it all at once, so streaming is then finished.</summary>
		public List<byte[]> GetStreamedFragments()
		{
			if (_fragmentSize <= 0 || Data == null)
				return null;
			var fragments = new List<byte[]>();
			for (var i = 0; i < Data.Length; i += _fragmentSize)
				fragments.Add(Data.Skip(i).Take(_fragmentSize).ToArray());
			return fragments;
		}

		public bool IsStreamingFinished
		{
			get { return true; }
		}

		public int StatusCode { get; private set; }

		public byte[] Data { get; private set; }

		public bool IsSuccess
		{
			get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; }
		}

		public UnityEngine.Texture2D DataAsTexture2D
		{
			get
			{
				var texture = new UnityEngine.Texture2D(2, 2);
				texture.LoadImage(Data);
				return texture;
			}
		}

		public string DataAsText
		{
			get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
		}
	}
}

// Stand-in for BestHTTP.HTTPResponse (BestHTTP asset): status and body of a finished request.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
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

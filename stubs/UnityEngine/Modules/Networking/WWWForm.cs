// Stand-in for UnityEngine.WWWForm (Unity engine): form fields for a POST; url-encoded, or multipart when binary data
// is added. Fields and Files let other stand-ins (the HTTP library) read the form back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		private readonly List<FormFile> _files = new List<FormFile>();
		private readonly string _boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public sealed class FormFile
		{
			public string FieldName { get; internal set; }
			public byte[] Contents { get; internal set; }
			public string FileName { get; internal set; }
			public string MimeType { get; internal set; }
		}

		public IReadOnlyList<KeyValuePair<string, string>> Fields { get { return _fields; } }
		public IReadOnlyList<FormFile> Files { get { return _files; } }

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			AddField(fieldName, value);
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			_files.Add(new FormFile
			{
				FieldName = fieldName,
				Contents = contents ?? new byte[0],
				FileName = fileName ?? fieldName + ".dat",
				MimeType = mimeType ?? "application/octet-stream"
			});
		}

		public Dictionary<string, string> headers
		{
			get
			{
				var result = new Dictionary<string, string>();
				result["Content-Type"] = _files.Count > 0
					? "multipart/form-data; boundary=\"" + _boundary + "\""
					: "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				if (_files.Count == 0)
				{
					var parts = new List<string>();
					foreach (KeyValuePair<string, string> pair in _fields)
						parts.Add(WebUtility.UrlEncode(pair.Key) + "=" + WebUtility.UrlEncode(pair.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				var stream = new MemoryStream();
				foreach (KeyValuePair<string, string> pair in _fields)
				{
					Write(stream, "--" + _boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + pair.Key + "\"\r\n\r\n");
					Write(stream, pair.Value + "\r\n");
				}
				foreach (FormFile file in _files)
				{
					Write(stream, "--" + _boundary + "\r\nContent-Type: " + file.MimeType + "\r\nContent-disposition: form-data; name=\"" + file.FieldName + "\"; filename=\"" + file.FileName + "\"\r\n\r\n");
					stream.Write(file.Contents, 0, file.Contents.Length);
					Write(stream, "\r\n");
				}
				Write(stream, "--" + _boundary + "--\r\n");
				return stream.ToArray();
			}
		}

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

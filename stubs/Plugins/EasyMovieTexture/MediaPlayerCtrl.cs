// Stand-in for EasyMovieTexture's MediaPlayerCtrl: loads the file or URL (HttpClient, so http_proxy applies), reads the
// length from the MP4 header (mvhd) and plays it for that long on the game clock, firing the player's events; no picture.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
	public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN = 1, MEDIA_ERROR_UNSUPPORTED = -1010 }

	public delegate void VideoReady();
	public delegate void VideoEnd();
	public delegate void VideoFirstFrameReady();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

	public VideoReady OnReady;
	public VideoEnd OnEnd;
	public VideoFirstFrameReady OnVideoFirstFrameReady;
	public VideoError OnVideoError;

	private static readonly HttpClient _http = new HttpClient();
	private Task<byte[]> _loading;
	private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
	private float _lengthMs;
	private float _positionMs;
	private bool _firstFrame;

	public void Load(string strFileName)
	{
		_state = MEDIAPLAYER_STATE.NOT_READY;
		_positionMs = 0;
		_loading = strFileName.StartsWith("http://") || strFileName.StartsWith("https://")
			? _http.GetByteArrayAsync(strFileName)
			: File.ReadAllBytesAsync(strFileName.StartsWith("file://") ? strFileName.Substring(7) : Path.Combine(Application.streamingAssetsPath, strFileName));
	}

	public void Play()
	{
		if (_state == MEDIAPLAYER_STATE.READY || _state == MEDIAPLAYER_STATE.STOPPED || _state == MEDIAPLAYER_STATE.PAUSED)
		{
			_state = MEDIAPLAYER_STATE.PLAYING;
			_firstFrame = true;
		}
	}

	public void Stop()
	{
		_loading = null;
		if (_state != MEDIAPLAYER_STATE.NOT_READY && _state != MEDIAPLAYER_STATE.ERROR)
			_state = MEDIAPLAYER_STATE.STOPPED;
		_positionMs = 0;
	}

	public void SetVolume(float fVolume)
	{
	}

	public int GetSeekPosition()
	{
		return (int)_positionMs;
	}

	private void Update()
	{
		if (_loading != null && _loading.IsCompleted)
		{
			float length = _loading.IsCompletedSuccessfully ? Mp4LengthMs(_loading.Result) : -1;
			_loading = null;
			if (length < 0)
			{
				_state = MEDIAPLAYER_STATE.ERROR;
				if (OnVideoError != null)
					OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNSUPPORTED);
				return;
			}
			_lengthMs = length;
			_state = MEDIAPLAYER_STATE.READY;
			if (OnReady != null)
				OnReady();
		}
		if (_state != MEDIAPLAYER_STATE.PLAYING)
			return;
		if (_firstFrame)
		{
			_firstFrame = false;
			if (OnVideoFirstFrameReady != null)
				OnVideoFirstFrameReady();
			return;
		}
		_positionMs += Time.deltaTime * 1000f;
		if (_positionMs >= _lengthMs)
		{
			_positionMs = _lengthMs;
			_state = MEDIAPLAYER_STATE.END;
			if (OnEnd != null)
				OnEnd();
		}
	}

	// The movie header's duration / timescale in ms; -1 when the data holds no MP4 movie header.
	private static float Mp4LengthMs(byte[] data)
	{
		for (int i = 4; i + 32 <= data.Length; i++)
		{
			if (data[i] != 'm' || data[i + 1] != 'v' || data[i + 2] != 'h' || data[i + 3] != 'd')
				continue;
			bool v1 = data[i + 4] == 1;
			int at = i + (v1 ? 24 : 16);
			if (at + (v1 ? 12 : 8) > data.Length)
				return -1;
			ulong timescale = BigEndian(data, at, 4);
			ulong duration = BigEndian(data, at + 4, v1 ? 8 : 4);
			return timescale == 0 ? -1 : duration * 1000f / timescale;
		}
		return -1;
	}

	private static ulong BigEndian(byte[] data, int at, int count)
	{
		ulong value = 0;
		for (int i = 0; i < count; i++)
			value = (value << 8) | data[at + i];
		return value;
	}
}

using BestHTTP;
using System.IO;
using Dramevio.Common.Resources;
using DorneRen;

public class BestResultsSoundsReceiver : Dramevio.Common.DataManagment.Receivers.ResourceReceiver
{

	private string _url;

	public BestResultsSoundsReceiver(string name, string host, string url)
		: base(name, host + url, ResourceType.Unsupported, null)
	{
		_url = url;
	}

	protected override string GetWWWCachePath
	{
		get
		{
			return "file://" + FileCachePath;
		}
	}

	public override bool IsCached
	{
		get
		{
			return File.Exists(FileCachePath);
		}
	}

	public string FileCachePath
	{
		get
		{
			return DramevioFileUtils.PersistentDataPath + _url;
		}
	}

	protected override Resource CreateResource(HTTPResponse response)
	{
		return Resource.CreateResource(_descriptor.key, _descriptor.path);
	}

	/// <summary>
	/// Write and decode errors are logged as warnings and swallowed, so the caller never sees an
	/// exception from caching.
	/// </summary>
	protected override void SaveToCache(byte[] response)
	{
		try
		{
			GenerateNewFile(null, FileCachePath, response);
			if (FileCachePath.EndsWith(".bv"))
			{
				byte[] newResponse = new byte[response.Length];
				System.Array.Copy(response, newResponse, response.Length);
				GenerateNewFile(null, FileCachePath, newResponse);
				ConvertToWav(FileCachePath, FileCachePath.Replace(".bv", ".wav"));
			}
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogWarning(ex);
		}
	}

	private void ConvertToWav(string encodedAudioPathStr, string decodedAudioPathStr)
	{
		BV32Converter.DecodeFile(encodedAudioPathStr, decodedAudioPathStr);
	}

}

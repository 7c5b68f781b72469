/*
 * Downloads one texture from host plus url, stores the raw bytes at the persistent data path plus
 * the same url, and treats the file's existence as cached. Unlike the sound receiver,
 * CreateResource decodes the HTTP response body into a Texture2D through BestHTTP's
 * DataAsTexture2D, keyed by the descriptor key.
 */
using BestHTTP;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Resources;

using Dramevio.PreSchool.Model;

using System.IO;
using UnityEngine;

public class TexturesReceiver : ResourceReceiver
{
    string _url;

    public TexturesReceiver(string name, string host, string url) : base(name, host + url, ResourceType.Texture)
    {
        _url = url;
    }
    
    protected override string GetWWWCachePath
    {
        get { return "file://" + FileCachePath; }
    }

    public override bool IsCached
    {
        get { return File.Exists(FileCachePath); }
    }

    public string FileCachePath
    {
        get { return DramevioFileUtils.PersistentDataPath + _url; }
    }

    protected override Resource CreateResource(HTTPResponse response)
    {
        return Resource.CreateResource(_descriptor.key, response.DataAsTexture2D);
    }

    protected override void SaveToCache(byte[] response)
    {
        GenerateNewFile(null, FileCachePath, response);
    }
}

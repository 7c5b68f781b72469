using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using Dramevio.Common.Caching;
using Dramevio.Common.Resources;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ResourceReceiver : BaseReceiver
    {
        protected ResourceDescriptor _descriptor;
        private readonly string _savePath;
        private WWW _cachedWww;

        public ResourceReceiver(string name, string url, ResourceType type, string savePath = null) : base(true)
        {
            _descriptor = new ResourceDescriptor(name, url, type);
            _savePath = savePath;
        }

        public static List<IReceiver> CreateResourceRecievers(List<ResourceDescriptor> descriptors)
        {
            var result = new List<IReceiver>();
            foreach (var d in descriptors)
            {
                var receiver = new ResourceReceiver(d.key, UnitySingleton<App>.Instance.ServerInfo.mediaHost + "/" + d.path, d.type);
                receiver._descriptor.subversion = d.subversion;
                result.Add(receiver);
            }
            return result;
        }

        private string CachePath
        {
            get { return _savePath ?? DramevioFileUtils.PersistentDataPath + new Uri(_descriptor.path).AbsolutePath; }
        }

        protected virtual string GetWWWCachePath
        {
            get { return "file://" + CachePath; }
        }

        public virtual bool IsCached
        {
            get
            {
                var record = LocalDbManager.GetResource(_descriptor.key);
                return record != null && record.Subversion == _descriptor.subversion && File.Exists(record.Path);
            }
        }

        protected override void ReceiveInternal()
        {
            if (IsCached)
            {
                CoroutinesManager.Async(RegisterCached());
                return;
            }
            var request = new HTTPRequest(new Uri(_descriptor.path), HTTPMethods.Get, OnDownloaded);
            CoroutinesManager.Async(request.Send());
        }

        private void OnDownloaded(HTTPRequest request, HTTPResponse response)
        {
            if (response == null || !response.IsSuccess)
            {
                FireOnReceive(false, "Can't download " + _descriptor.path);
                return;
            }
            SaveToCache(response.Data);
            if (IsCached)
                CoroutinesManager.Async(RegisterCached());
            else
                Register(CreateResource(response));
        }

        private IEnumerator RegisterCached()
        {
            _cachedWww = new WWW(GetWWWCachePath);
            yield return _cachedWww;
            Register(LoadCached());
        }

        private void Register(Resource resource)
        {
            ResourceManager.Instance.RegisterResource(resource);
            FireOnReceive(true, string.Empty);
        }

        private Resource LoadCached()
        {
            var www = _cachedWww;
            object data;
            switch (_descriptor.type)
            {
                case ResourceType.Audio: data = www.GetAudioClip(); break;
                case ResourceType.Texture: data = www.texture; break;
                case ResourceType.Text: data = www.text; break;
                case ResourceType.Object: data = UnityEngine.Resources.Load<GameObject>(Path.ChangeExtension(_descriptor.key, null)); break;
                default: data = new Uri(GetWWWCachePath).LocalPath; break;
            }
            return Resource.CreateResource(_descriptor.key, data);
        }

        protected virtual Resource CreateResource(HTTPResponse response)
        {
            return Resource.CreateResource(_descriptor.key, response.Data);
        }

        protected virtual void SaveToCache(byte[] response)
        {
            var record = CreateResourceRecord(_descriptor.subversion);
            record.Path = CachePath;
            GenerateNewFile(null, CachePath, response);
            LocalDbManager.AddOrUpdateResource(record);
        }

        protected DbTableModelResources CreateResourceRecord(int subversion)
        {
            return new DbTableModelResources { Key = _descriptor.key, Subversion = subversion };
        }

        protected void GenerateNewFile(string directory, string path, byte[] data)
        {
            Directory.CreateDirectory(directory ?? Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }
    }
}

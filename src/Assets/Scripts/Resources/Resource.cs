/*
 * Wraps one loaded asset under a key and converts it on demand to text or a texture. Dispose first
 * lets an owner react through OnDispose. It then destroys the data if it is a GameObject and drops
 * both the callback and the data.
 */
using System;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dramevio.Common.Resources
{
    public sealed class Resource
    {
        private string _key;
        private object _data;
        private string _dataAsString;

        public Resource() { }

        public string Key
        {
            // Tab characters at either end of the stored key are trimmed on every read.
            get { return _key.Trim('\t'); }
            set { _key = value; }
        }

        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public Action<Resource> OnDispose { get; set; }

        public string DataAsString
        {
            get
            {
                // The string is converted once, from UTF-8 bytes, from a TextAsset's text, or from
                // the data itself if it is a string, and is otherwise null. A null or empty result
                // is retried on the next read.
                if (string.IsNullOrEmpty(_dataAsString))
                {
                    var bytes = _data as byte[];
                    if (bytes != null)
                        _dataAsString = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                    else if (_data is TextAsset)
                        _dataAsString = ((TextAsset)_data).text;
                    else
                        _dataAsString = _data as string;
                }

                return _dataAsString;
            }
            set { _data = value; }
        }

        public Texture2D DataAsTexture2D
        {
            get { return _data as Texture2D; }
            set { _data = value;}
        }

        public void Dispose()
        {
            // The callback runs before the data is cleared, so it can still read Data.
            if (OnDispose != null)
                OnDispose(this);

            var unityObject = Data as GameObject;
            if (unityObject != null)
                DestroyUnityObject(unityObject);

            OnDispose = null;
            _data = null;
        }

        private void DestroyUnityObject(GameObject o)
        {
            if (o == null) return;
            // In the editor the object is removed at once; in a player, Destroy defers it to the
            // end of the frame.
            if (Application.isEditor)
                Object.DestroyImmediate(o);
            else
                Object.Destroy(o);
        }

        public static Resource CreateResource(string key, object data)
        {
            var r = new Resource();
            r.Key = key;
            r.Data = data;
            return r;
        }
    }
}

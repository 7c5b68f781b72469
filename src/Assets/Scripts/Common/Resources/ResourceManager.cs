/*
 * Keeps an app-wide registry of loaded Resource objects as a Unity singleton. Two collections are
 * kept in step: a serialized list that Unity can fill from the scene, and a dictionary by key
 * rebuilt from that list on awake for lookups. Registering can replace an entry whose data
 * differs, and unregistering disposes the resource. The GetResourceValue overloads return a
 * resource's raw Data or, when a Component type is requested from a GameObject, that component.
 */
using Dramevio.Common.Resources;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dramevio.Common.Resources
{
    public class ResourceManager : UnitySingleton<ResourceManager>
    {
        [SerializeField]
        private List<Resource> _resources = new List<Resource>();

        private Dictionary<string, Resource> _resourcesByKey = new Dictionary<string, Resource>();

        private bool IsInitialized
        {
            get { return _resourcesByKey != null; }
        }

        protected override void OnAwake()
        {
            _resourcesByKey = new Dictionary<string, Resource>();
            foreach (Resource resource in _resources)
            {
                // Dictionary.Add throws on a repeated key, so a duplicate key in the serialized
                // list makes OnAwake throw partway through.
                _resourcesByKey.Add(resource.Key, resource);
            }
        }

        private void Clear()
        {
            _resources.Clear();
            _resourcesByKey.Clear();
        }

        /// <summary>
        /// There are three outcomes. A new key is added to both collections. An existing key is
        /// replaced, with the old resource disposed, only when the incoming Data is non-null and
        /// differs from the stored Data. Anything else is ignored with a warning, e.g. registering
        /// the same key twice with the same Data only logs.
        /// </summary>
        public void RegisterResource(Resource resource)
        {
            if (string.IsNullOrEmpty(resource.Key))
            {
                Debug.LogWarning("ResourceManager: Resource key can't be null or empty");
                return;
            }

            if (!_resourcesByKey.ContainsKey(resource.Key))
            {
                _resourcesByKey.Add(resource.Key, resource);
                _resources.Add(resource);
            }
            else if (resource.Data != null && _resourcesByKey[resource.Key].Data != resource.Data)
            {
                UnregisterResource(resource.Key);
                _resourcesByKey.Add(resource.Key, resource);
                _resources.Add(resource);
            }
            else
            {
                Debug.LogWarning("ResourceManager: Resource " + resource.Key + " has already been registered");
            }
        }

        /// <summary>
        /// Disposes the resource before removing it from both collections; an unknown key only
        /// logs.
        /// </summary>
        private void UnregisterResource(string key)
        {
            Resource deletedResource = GetResource(key);
            if (deletedResource != null)
            {
                deletedResource.Dispose();
                _resourcesByKey.Remove(key);
                _resources.Remove(deletedResource);
            }
            else
            {
                Debug.LogWarning("ResourceManager: Resource " + key + "can not be unregistered. No such resource loaded");
            }
        }

        public void UnregisterAll()
        {
            if (_resources == null)
            {
                Debug.LogWarning("ResourceManager: UnregisterAll: No resources found");
                return;
            }
            try
            {
                // Iterates a copy because UnregisterResource removes entries from _resources
                // during the loop. An exception ends the loop early but is logged, and
                // UnloadUnusedAssets still runs.
                Resource[] resourcesToDelete = _resources.ToArray();
                for (int i = 0; i < resourcesToDelete.Length; i++)
                {
                    if (resourcesToDelete[i] != null)
                    {
                        UnregisterResource(resourcesToDelete[i].Key);
                    }
                    else
                    {
                        Debug.LogWarning("ResourceManager: UnregisterAll: " + i + " resource not found");
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("ResourceManager: UnregisterAll: Exception " + ex);
            }
            // Lets Unity release assets no longer referenced after the disposals above.
            UnityEngine.Resources.UnloadUnusedAssets();
            Debug.Log("ResourceManager: UnregisterAll: Finished");
        }

        public Resource GetResource(string key)
        {
            if (!string.IsNullOrEmpty(key) && _resourcesByKey.ContainsKey(key))
            {
                return _resourcesByKey[key];
            }
            return null;
        }

        /// <summary>
        /// Matches through the Type-based lookup, so asking for a Component type selects GameObject
        /// resources that carry that component.
        /// </summary>
        public List<Resource> GetResources<T>() where T : class
        {
            List<Resource> resList = new List<Resource>();
            foreach (var res in _resources)
            {
                T resVal = GetResourceValue<T>(res);
                if (resVal != null)
                {
                    resList.Add(res);
                }
            }
            return resList;
        }

        private object GetResourceValue(Resource resource)
        {
            if (resource != null)
            {
                return resource.Data;
            }
            return null;
        }

        public object GetResourceValue(Resource resource, Type valueType)
        {
            object res = GetResourceValue(resource);
            // Example: a GameObject resource asked for typeof(AudioSource) returns its
            // AudioSource, or null if it has none. Other types get Data unchanged, and the generic
            // overload's as-cast gives null on a type mismatch.
            if (typeof(Component).IsAssignableFrom(valueType) && res is GameObject)
            {
                return (res as GameObject).GetComponent(valueType);
            }
            else
            {
                return res;
            }
        }

        private T GetResourceValue<T>(Resource resource) where T : class
        {
            return GetResourceValue(resource, typeof(T)) as T;
        }

        /// <summary>
        /// Returns raw Data with no component lookup; a null, empty or unknown key gives null.
        /// </summary>
        public object GetResourceValue(string key)
        {
            Resource resource = GetResource(key);
            return GetResourceValue(resource);
        }

        public T GetResourceValue<T>(string key) where T : class
        {
            Resource resource = GetResource(key);
            return GetResourceValue<T>(resource);
        }

        public bool Contains(string key)
        {
            // Unlike GetResource, a null key here reaches Dictionary.ContainsKey, which throws
            // ArgumentNullException.
            return _resourcesByKey.ContainsKey(key);
        }
    }
}

/*
 * Holds the last loaded resources manifest in static state and builds a map from asset key to
 * descriptor. ProcessLoadedManifest must run after each load: it replaces the map, registers every
 * key from assetSetResources and minigameResources, and reports the load result to analytics.
 * GetResourcesForLesson and GetResourcesForMinigame then look keys up in that map, log any that
 * are missing, and send the key/path pairs they found to analytics. Clear is an instance method,
 * but it resets the same static fields. ExcludeDuplicateResources is a standalone helper that
 * removes repeated strings in place.
 */
using Dramevio;
using Dramevio.Common.AppResourcesEditor.Model;
using Dramevio.Core;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Biblio container of current manifest
/// </summary>
public class ResourcesManifestManager
{
    private static AppResourcesManifest _manifest = null;
    /// <summary>
    /// Starts empty and is replaced by a new dictionary each time a non-null manifest is processed.
    /// </summary>
    private static Dictionary<string, ResourceDescriptor> _resourcesMap = new Dictionary<string, ResourceDescriptor>();

    /// <summary>
    /// Gets the last loaded manifest
    /// </summary>
    public static AppResourcesManifest Manifest
    {
        get
        {
            return (_manifest != null && _resourcesMap != null) ? _manifest : null;
        }
        set
        {
            // The setter stores the manifest without rebuilding _resourcesMap, so lookups still
            // reflect the last ProcessLoadedManifest call.
            _manifest = value;
        }
    }

    /// <summary>
    /// Processes the loaded manifest. Should be used after every loading of manifest.
    /// </summary>
    /// <param name="manifest">The manifest.</param>
    public static void ProcessLoadedManifest(AppResourcesManifest manifest)
    {
        // The field is assigned even when manifest is null; in that case the else branch keeps the
        // previous map's entries.
        _manifest = manifest;
        if (_manifest != null)
        {
            // A fresh map keeps keys from an earlier manifest out of the new one.
            _resourcesMap = new Dictionary<string, ResourceDescriptor>();
            AnalyticsService.ResourcesManifestRequest(new AnalyticsService.RequestResultTemplate(true));
            foreach (var key in _manifest.assetSetResources.Keys)
            {
                foreach (var assetKey in _manifest.assetSetResources[key])
                {
                    // A key that appears in several asset sets or minigames is registered once,
                    // because RegisterResource skips keys already present.
                    RegisterResource(assetKey);
                }
            }
            foreach (var key in _manifest.minigameResources.Keys)
            {
                foreach (var assetKey in _manifest.minigameResources[key])
                {
                    RegisterResource(assetKey);
                }
            }
        }
        else
        {
            Debug.LogError("Can't load resources manifest!");
            AnalyticsService.ResourcesManifestRequest(new AnalyticsService.RequestResultTemplate(false));
        }
    }

    /// <summary>
    /// Registers the resource.
    /// </summary>
    /// <param name="key">The key.</param>
    private static void RegisterResource(string key)
    {
        // The leading slash lets the key be appended to the path. For example, key
        // "sounds/cat.mp3" with content version 12 gives the path "12/<platform>/sounds/cat.mp3".
        string newkey = "/" + key;
        // The duplicate check and the map key use the original key, not newkey with its slash.
        if (_resourcesMap.ContainsKey(key))
        {
            return;
        }
        ResourceType type = ResolveDataType(newkey);

        // Unsupported keys stay out of the map, so later lesson or minigame lookups log them as
        // missing.
        if (type == ResourceType.Unsupported)
        {
            Debug.LogError("Unsupported type detected for " + key + " resource");
            return;
        }

        // The content version is read when the key is registered, so paths reflect the version
        // current during processing.
        int contentVersion = AppSettings.Instance.UserSettings.ContentVersion();

        string path = contentVersion + "/" + RuntimePlatformResolver.RuntimePlatform() + newkey;
        ResourceDescriptor newDescriptor = new ResourceDescriptor(key, path, type);
        _resourcesMap.Add(key, newDescriptor);
    }

    /// <summary>
    /// Gets the resources for lesson.
    /// </summary>
    /// <param name="assetSet">The asset set.</param>
    public static List<ResourceDescriptor> GetResourcesForLesson(string assetSet, string intMode)
    {
        // Manifest entries are keyed by asset set and mode joined with an underscore, for example
        // "farm" and "2" give "farm_2".
        var assetSetIntMode = assetSet + "_" + intMode;
        Dictionary<string, object> analyticsParams = new Dictionary<string, object>
        {
            { "assetSetIntMode:", assetSetIntMode}
        };

        // Precondition: a non-null manifest must have been processed, since _manifest is
        // dereferenced here without a check.
        if (!_manifest.assetSetResources.ContainsKey(assetSetIntMode))
        {
            string errMessage = string.Format("Pair {0} is missing in manifest!", assetSetIntMode);
            Debug.LogError(errMessage);
            AnalyticsService.GetResourcesForLesson(new AnalyticsService.RequestResultTemplate(false, "1", errMessage), analyticsParams);
            // Returns null rather than an empty list when the pair is unknown, so callers must
            // test for null.
            return null;
        }
        List<ResourceDescriptor> result = new List<ResourceDescriptor>();
        foreach (var assetkey in _manifest.assetSetResources[assetSetIntMode])
		{
            ResourceDescriptor resDescriptor;
            // A key missing from the map, for example one with an unsupported extension, is logged
            // and skipped, so the result can be shorter than the manifest list.
            _resourcesMap.TryGetValue(assetkey, out resDescriptor);
            if (resDescriptor != null)
            {
                result.Add(resDescriptor);
                // The indexer overwrites on a repeated key instead of throwing as Add would.
                analyticsParams[resDescriptor.key] = resDescriptor.path;
            }
            else
            {
                Debug.LogError(string.Format("AssetKey {0} is missing in _resourcesMap!", assetkey));
            }
        }
        AnalyticsService.GetResourcesForLesson(new AnalyticsService.RequestResultTemplate(), analyticsParams);
        return result;
    }

    /// <summary>
    /// Gets the resources for minigame.
    /// </summary>
    /// <param name="minigameType">Type of the minigame.</param>
    /// <param name="availableObjects">The available objects.</param>
    public static List<ResourceDescriptor> GetResourcesForMinigame(string minigameType, List<string> availableObjects)
    {
        Dictionary<string, object> analyticsParams = new Dictionary<string, object>
        {
            { "minigameType:", minigameType}
        };

        // Only the minigame's presence in the manifest is checked; the descriptors come from
        // availableObjects, not from the manifest's list.
        if (!_manifest.minigameResources.ContainsKey(minigameType))
        {
            string errMessage = string.Format("Minigame {0} is missing in manifest!", minigameType);
            Debug.LogError(errMessage);
            AnalyticsService.GetResourcesForMinigame(new AnalyticsService.RequestResultTemplate(false, "1", errMessage), analyticsParams);
            return null;
        }
        List<ResourceDescriptor> result = new List<ResourceDescriptor>();
        foreach (var assetkey in availableObjects)
        {
            ResourceDescriptor resDescriptor;
            _resourcesMap.TryGetValue(assetkey, out resDescriptor);
            if (resDescriptor != null)
            {
                result.Add(resDescriptor);

                // Prevents Add from throwing on a repeated key; the result list itself can still
                // hold duplicates.
                if (!analyticsParams.ContainsKey(resDescriptor.key))
                {
                    analyticsParams.Add(resDescriptor.key, resDescriptor.path);
                }
            }
            else
            {
                Debug.LogError(string.Format("AssetKey {0} is missing in _resourcesMap!", assetkey));
            }
        }
        AnalyticsService.GetResourcesForMinigame(new AnalyticsService.RequestResultTemplate(), analyticsParams);
        return result;
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
        // Resets static state shared by every caller, not just this instance.
        _manifest = null;
        if (_resourcesMap != null)
        {
            _resourcesMap.Clear();
        }
    }

    /// <summary>
    /// Resolves the type of the resource.
    /// </summary>
    /// <param name="value">The value.</param>
    static ResourceType ResolveDataType(string value)
    {
        ResourceType type = ResourceType.Unsupported;
        // Path.GetExtension includes the dot and the comparisons are case-sensitive, so ".PNG"
        // resolves to Unsupported while a key with no extension resolves to Object.
        string extension = Path.GetExtension(value);

        if (extension.Equals(String.Empty) || extension.Equals(".prefab")) { type = ResourceType.Object; }
        else if (extension.Equals(".mp3") || extension.Equals(".wav") || extension.Equals(".ogg")) { type = ResourceType.Audio; }
        else if (extension.Equals(".png") || extension.Equals(".jpg")) { type = ResourceType.Texture; }
        else if (extension.Equals(".json") || extension.Equals(".txt") || extension.Equals(".xml")) { type = ResourceType.Text; }
        else if (extension.Equals(".mp4")) { type = ResourceType.Video; }
        return type;
    }

    public static List<string> ExcludeDuplicateResources(List<string> resourcesList)
    {
        List<int> indexes = new List<int>();

        // Marks every later index whose value equals an earlier one, and the Contains check stops
        // an index from being marked twice. For ["a","b","a","a"], i=0 marks 2 and 3, and i=2
        // finds 3 already marked.
        for (int i = 0; i < resourcesList.Count - 1; i++)
        {
            for (int j = i + 1; j < resourcesList.Count; j++)
            {
                if (resourcesList[i] == resourcesList[j] && !indexes.Contains(j))
                {
                    indexes.Add(j);
                }
            }
        }

        // Indexes can be collected out of order (i=0 may mark 4 before i=1 marks 2), and the shift
        // arithmetic below needs them ascending.
        indexes.Sort();

        int shift = 0;

        foreach (int index in indexes)
        {
            // Each earlier removal moves later items down by one. For [2,3], it removes index 2
            // and then index 3-1=2, leaving ["a","b"] with first occurrences kept in order.
            resourcesList.RemoveAt(index - shift);
            shift++;
        }

        // The list passed in is changed and returned as the same instance; an empty list comes
        // back unchanged.
        return resourcesList;
    }
}

/*
 * Resolves the app's storage folders and splits URL strings. The persistent paths are Unity's
 * persistent data folder with the AppSettings SPID added as a subfolder. The main-thread property
 * creates that folder on every read through EnsureDirectory. The thread-safe variant returns a
 * string built once and creates nothing. ProjectRoot and the URL helpers only work on strings.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class DramevioFileUtils
{
    public static string StreamingAssetsPath
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }

    public static string StreamingAssetsPathWWW
    {
        get
        {
            return StreamingAssetsPath;
        }
    }

    public static string PersistentDataPath
    {
        get
        {
            string path = null;
           
            path = Application.persistentDataPath + "/" + Dramevio.Core.AppSettings.Instance.SPID;
            
            EnsureDirectory(path);

            return path;
        }
    }

    /// <summary>
    /// Built once when the type initializes, so later reads touch neither Application nor
    /// AppSettings.
    /// </summary>
    private static string threadsSafePersistentPath = Application.persistentDataPath + "/" + Dramevio.Core.AppSettings.Instance.SPID;

    public static string ThreadSafePersistentDataPath
    {
        get
        {
            return threadsSafePersistentPath;
        }
    }

    public static bool FileExistsInStreamingAssets(string filepath)
    {
        // Uses the current activity's Android asset manager, so filepath is relative to the assets
        // root.
        AndroidJavaClass unity_player_class = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unity_player_class.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject asset_manager = activity.Call<AndroidJavaObject>("getAssets");


        bool res = true;
        // Existence is judged only by whether open succeeds; any exception counts as missing.
        try
        {
            AndroidJavaObject stream = asset_manager.Call<AndroidJavaObject>("open", filepath);
        }
        catch
        {
            res = false;
        };

        return res;
    }

    public static string PersistentDataPathWWW
    {
        get
        {
            return "file://" + PersistentDataPath;
        }
    }

    public static string ProjectRoot
    {
        get
        {
            // dataPath is the Assets folder, so its parent is the project folder; with no parent
            // the result is empty.
            DirectoryInfo parent = new DirectoryInfo(Application.dataPath);
            if (parent.Parent != null)
            {
                return NormalizeSlashes(parent.Parent.FullName);
            }

            return string.Empty;
        }
    }

    private static string NormalizeSlashes(string path)
    {
        // Backslashes become slashes, then runs of slashes collapse, so "a\b\\c//d" becomes
        // "a/b/c/d".
        return Regex.Replace(path.Replace("\\", "/"), @"//+", "/");
    }

    public static void EnsureDirectory(string path)
    {
        if (path.Contains("file:///"))
                path = path.Replace("file:///", string.Empty);

        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    public static string GetHostFromURL(string url)
    {
        if (string.IsNullOrEmpty(url))
            return string.Empty;

        string protocol = string.Empty;

        if (url.Contains("http://") || url.Contains("https://"))
        {
            protocol = "http";
            protocol += url.Contains("https://") ? "s://" : "://";
            url = url.Remove(0, protocol.Length);
        }

        int firstSlashIndex = url.IndexOf("/", System.StringComparison.Ordinal);
        protocol += firstSlashIndex >= 0 ? url.Substring(0, firstSlashIndex) : url;

        return protocol;
    }

    public static string GetUrlWithoutHost(this string url)
    {
        if (string.IsNullOrEmpty(url))
            return string.Empty;

        if (url.Contains("http://") || url.Contains("https://"))
        {
            string res = "http";
            res += url.Contains("https://") ? "s://" : "://";
            url = url.Remove(0, res.Length);
        }

        int firstSlashIndex = url.IndexOf("/", System.StringComparison.Ordinal);
        if (firstSlashIndex >= 0)
        {
            url = url.Remove(0, firstSlashIndex);
        }

        return url;
    }
}

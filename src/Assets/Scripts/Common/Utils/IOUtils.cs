/*
 * Helpers for walking directories on disk and for listing folder names. Errors from the file
 * system are logged to the Unity console rather than thrown, so one unreadable folder does not
 * stop a walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Dramevio.Common.Utils
{
    public class IOUtils
    {
        public static IEnumerable<string> GetFileNames(string path)
        {
            // Breadth-first walk: each directory's subfolders are queued before its own files are
            // yielded, and the results are produced lazily as the caller enumerates.
            var queue = new Queue<string>();
            queue.Enqueue(path);
            while (queue.Count > 0)
            {
                path = queue.Dequeue();
                try
                {
                    foreach (string subDir in Directory.GetDirectories(path))
                    {
                        queue.Enqueue(subDir);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
                // When GetFiles throws, files stays null and that directory adds no files, but its
                // already-queued subfolders are still visited.
                string[] files = null;
                try
                {
                    files = Directory.GetFiles(path);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
                if (files != null)
                {
                    foreach (var file in files)
                    {
                        // This matches ".meta" anywhere in the full path, not only as the
                        // extension.
                        if (file.Contains(".meta"))
                            continue;
                        yield return file;
                    }
                }
            }
        }

        public static string[] GetDirectories(string path, int depth)
        {
            var rootDirs = Directory.GetDirectories(path);
            var result = rootDirs.Select(d =>
                {
                    // Keeps the part after the last backslash, e.g. "Assets\\Levels" gives
                    // "Levels"; with no backslash, pos is 0 and the whole string is kept.
                    var pos = d.LastIndexOf('\\') + 1;
                    var name = d.Substring(pos, d.Length - pos);
                    return name;
                });
            return result.ToArray();
        }
    }
}

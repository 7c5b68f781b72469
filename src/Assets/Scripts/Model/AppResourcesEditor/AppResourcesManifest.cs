/*
 * Data model of the resource manifest: two maps from string keys, for asset sets and for
 * minigames, to lists of resource strings.
 */
using System.Collections.Generic;

namespace Dramevio.Common.AppResourcesEditor.Model
{
    public class AppResourcesManifest
    {
        public const string MANIFEST_FILENAME = "manifest";

        public Dictionary<string, List<string>> assetSetResources = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> minigameResources = new Dictionary<string, List<string>>();
    }
}

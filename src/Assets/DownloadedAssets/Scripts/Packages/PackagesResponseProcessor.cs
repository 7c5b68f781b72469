/*
 * Merges, per locale, every string table whose key starts with "package" into one table named
 * "packages". The new timestamp is the largest of the merged tables.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Remote;

public static class PackagesResponseProcessor
{
    public const string PACKAGES_DICTIONARY_NAME = "packages";

    public static void UpdateChangedPackages(LocalizedStringsResponse stringsResponse)
    {
        if (stringsResponse != null && stringsResponse.localeDictionaryStringsData != null)
        {
            foreach (var localePair in stringsResponse.localeDictionaryStringsData)
                UpdatePackagesSet(localePair);
        }
    }


    private static void UpdatePackagesSet(KeyValuePair<string, Dictionary<string, LocalizedStringsResponse.StringsData>> updatedLocalePair)
    {
        // Copied into a list so entries can be removed from the locale dictionary inside the loop.
        // An existing "packages" entry also matches the prefix, so it is merged and removed before
        // being added again.
        var packageKVs = updatedLocalePair.Value.Where(d => d.Key.StartsWith("package")).ToList();
        if (packageKVs.Any())
        {
            var packageStringsData = new LocalizedStringsResponse.StringsData() { strings = new Dictionary<string, string>(), timestamp = 0 };

            for (int i = 0; i < packageKVs.Count(); i++)
            {
                var kv = packageKVs.ElementAt(i);

                foreach (var str in kv.Value.strings)
                {
                    // Add throws if two package tables share a string key.
                    packageStringsData.strings.Add(str.Key, str.Value);
                }

                // Example: timestamps 5 and 9 leave 9.
                if (kv.Value.timestamp > packageStringsData.timestamp)
                {
                    packageStringsData.timestamp = kv.Value.timestamp;
                }

                updatedLocalePair.Value.Remove(kv.Key);
            }

            updatedLocalePair.Value.Add(PACKAGES_DICTIONARY_NAME, packageStringsData);
        }
    }
}

/*
 * Cleans localized string tables in place for two response types with the same shape. Under every
 * locale and text key, entries with null or empty values are dropped. A literal backslash-n pair
 * is turned into a real newline.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Requests.Remote;

public static class LocalizationResponseProcessor
{
    public static void ParseSpecialSymbols(LocalizedStringsResponse2 respData)
    {
        if (respData == null || respData.localeDictionaryStringsData == null)
            return;

        foreach (var localeDictPair in respData.localeDictionaryStringsData)
        {
            var dictionaryByTextKey = localeDictPair.Value;

            foreach (var kvText in dictionaryByTextKey)
            {
                var stringsData = kvText.Value;

                // Builds a new dictionary and assigns it back; keys come from a dictionary, so
                // ToDictionary cannot hit duplicates. Example: "a\\nb" becomes "a", newline, "b".
                stringsData.strings = stringsData.strings.Where(kv => !string.IsNullOrEmpty(kv.Value)).Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value.Replace("\\n", "\n"))).ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
    }


    public static void ParseSpecialSymbols(LocalizedStringsResponse respData)
    {
        if (respData == null || respData.localeDictionaryStringsData == null)
            return;

        foreach (var localeDictPair in respData.localeDictionaryStringsData)
        {
            var dictionaryByTextKey = localeDictPair.Value;

            foreach (var kvText in dictionaryByTextKey)
            {
                var stringsData = kvText.Value;

                // Same filtering and newline conversion as the LocalizedStringsResponse2 overload.
                stringsData.strings = stringsData.strings.Where(kv => !string.IsNullOrEmpty(kv.Value)).Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value.Replace("\\n", "\n"))).ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
    }
}

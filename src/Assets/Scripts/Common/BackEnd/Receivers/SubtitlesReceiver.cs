/*
 * Loads one subtitle dictionary through the localization pipeline and hands it to a callback as a
 * SubtitlesModel. When the base receiver reports success, the handler reads the dictionary back
 * from LocalizationManager by the stored id and locale. The nested parser turns each key of the
 * form "id.start - end" into a timed entry whose text is the dictionary value. It also builds
 * those keys from a model, so both directions must keep the same key format.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using Dramevio.Core.Video;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class SubtitlesReceiver : LocalizationReceiver
    {
        private readonly Action<SubtitlesModel> _onRecieveCallback;
        private readonly string _subtitileId;
        private readonly string _locale;

        public SubtitlesReceiver(string locale, Action<SubtitlesModel> onRecieveCallback, params string[] dictionariesKeys)
            : base(locale, true, dictionariesKeys)
        {
            _locale = locale;
            // Exactly one dictionary key is expected; any other count falls back to the id
            // "InvalidSubtitles", so the later lookup uses that id instead.
            _subtitileId = dictionariesKeys.Length != 1 ? "InvalidSubtitles" : dictionariesKeys[0];
            _onRecieveCallback = onRecieveCallback;
            OnReceive += OnLocalizationStringsRecieved;
        }

        private void OnLocalizationStringsRecieved(bool isLoaded, string error, DataErrorType errorType)
        {
            // A failed load never reaches the callback, and the error details are ignored here.
            if (!isLoaded)
                return;

            var dict = UnitySingleton<LocalizationManager>.Instance.GetLocalizedDictionary(_subtitileId, _locale);
            SubtitlesModel subsettings = DramevioSubtitleParser.FromDramevioModel(dict);
            if (_onRecieveCallback != null)
                _onRecieveCallback(subsettings);
        }

        public static class DramevioSubtitleParser
        {
            public static Dictionary<string, string> ToDramevioModel(SubtitlesModel ssm) {
                var result = new Dictionary<string, string>();
                for (int i = 0; i < ssm.subs.Length; i++) {
                    var item = ssm.subs[i];
                    var sb = new StringBuilder();
                    // Keys look like "007.00:01:01,500 - 00:01:03,250" for id 7 running from 61.5
                    // s to 63.25 s; the id is zero-padded to at least three digits. Dictionary.Add
                    // throws if two entries produce the same key.
                    sb.Append(string.Format("{0:D3}", item.id));
                    sb.Append('.');
                    sb.Append(TimeToString(item.start));
                    sb.Append(" - ");
                    sb.Append(TimeToString(item.end));
                    var key = sb.ToString();
                    result.Add(key, item.text);
                }

                return result;
            }

            public static SubtitlesModel FromDramevioModel(Dictionary<string, string> model)
            {
                var result = new SubtitlesModel();
                result.clipKey = string.Empty;
                result.language = string.Empty;
                // An empty dictionary logs an error and returns the model with subs left
                // unassigned.
                if (model.Count == 0)
                {
                    Debug.LogError("Subtitles is missing");
                    return result;
                }
                result.subs = new SubtitleModel[model.Count];
                try
                {
                    int i = 0;
                    foreach (var pair in model)
                    {
                        // Splitting on both '.' and '-' gives three parts, e.g. "007",
                        // "00:01:01,500 " and " 00:01:03,250"; int.Parse accepts the stray spaces.
                        // Entries are filled in dictionary enumeration order.
                        var split = pair.Key.Split('.', '-');
                        result.subs[i] = new SubtitleModel
                        {
                            id = int.Parse(split[0]),
                            start = StringToTime(split[1]),
                            end = StringToTime(split[2]),
                            text = pair.Value
                        };
                        i++;
                    }
                }
                catch (Exception)
                {
                    // On any parse error the loop stops, entries from the failing one onward stay
                    // null, and the partly filled model is still returned.
                    UnityEngine.Debug.LogError("Subtitles parsing error");
                }

                return result;
            }

            private static string TimeToString(float seconds) {
                var sb = new StringBuilder();
                var t = TimeSpan.FromSeconds(seconds);
                sb.Append(string.Format("{0:D2}", t.Hours));
                sb.Append(':');
                sb.Append(string.Format("{0:D2}", t.Minutes));
                sb.Append(':');
                sb.Append(string.Format("{0:D2}", t.Seconds));
                sb.Append(',');
                sb.Append(string.Format("{0:D3}", t.Milliseconds));
                return sb.ToString();
            }

            private static float StringToTime(string input) {
                var split = input.Split(':', ',');
                // The four parts are read as hours, minutes, seconds and milliseconds, with days
                // always zero, matching what TimeToString writes.
                var ts = new TimeSpan(0, int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]));
                return (float)ts.TotalSeconds;
            }
        }
    }
}

using System.Linq;
using Dramevio.Common.Caching;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;

namespace Dramevio.Common.DataManagment.Receivers
{
    /// <summary>
    /// Receives the localization dictionaries of a locale (sync getLocalizationStrings, newer than the cached copies),
    /// caches them and loads them into LocalizationManager. Skipped when all are loaded already, unless forced.
    /// </summary>
    public class LocalizationReceiver : SyncReceiver
    {
        private readonly string _locale;
        private readonly string[] _dictionaryIds;
        private readonly LocalizedStringsRequest _request;

        public LocalizationReceiver(string locale, bool forceUpdate, params string[] dictionaryIds)
        {
            _locale = locale;
            _dictionaryIds = dictionaryIds;

            if (!forceUpdate && dictionaryIds.All(id => IsLoaded(id, locale)))
            {
                _isReceivingSkipped = true;
                return;
            }

            _request = new LocalizedStringsRequest(
                new LocalizedStringsRequest.TimestepsPostData(LocalizationCaching.GetTimestamps(dictionaryIds, locale)),
                AppSettings.Instance.Features.Select(f => f.FeatureId).ToArray());
            PushToSyncRequest(_request);
        }

        private static bool IsLoaded(string dictionaryId, string locale)
        {
            var strings = LocalizationManager.Instance.GetLocalizedDictionary(dictionaryId, locale);
            return strings != null && strings.Count > 0;
        }

        protected override void ReceiveInternal()
        {
            _syncRequest.Execute();
            AnalyticsService.SendSyncRequestAnalyticsData(_syncRequest.FullRequestUrl);
        }

        protected override void OnResponseSuccess(IAppDataRequest sender, object response)
        {
            LocalizationCaching.SaveToCache(_request.Result);

            var dictionaries = LocalizationCaching.LoadFromCache(_dictionaryIds, _locale);
            foreach (var dictionary in dictionaries)
                LocalizationManager.Instance.UpdateDictionary(_locale, dictionary.Key, dictionary.Value, false);
            if (_locale == LocalizationManager.Instance.CurrentLanguage)
                LocalizationManager.Instance.UpdateCurrentSet(_locale, dictionaries.Keys.ToList(), false);

            FireOnReceive(true, string.Empty);
        }

        protected override void OnResponseFailure(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }
    }
}

/*
 * Sends analytics events to Flurry through its singleton. Init turns on logging for both the
 * Android and iOS wrappers, then starts a session and logs the app version, but only when the
 * Flurry instance exists. The event methods use the instance without that check. Event data is
 * turned into string values before it is passed on, because these Flurry calls take string
 * dictionaries.
 */
using Analytics;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio
{
    public class FlurryAnaliticsPresentation : IAnaliticsPresentation
    {
        public FlurryAnaliticsPresentation()
        {

        }

        public void Init()
        {
            FlurryAndroid.SetLogEnabled(true);
            FlurryIOS.SetDebugLogEnabled(true);

            // The Unity object check is false when the instance is null or destroyed, and in that
            // case no session is started.
            if (Analytics.MonoSingleton<Flurry>.Instance)
            {
                Flurry.Instance.StartSession("YOUR_FLURRY_API_KEY_1", "YOUR_FLURRY_API_KEY_2");
                Flurry.Instance.LogAppVersion(Core.AppSettings.Instance.APP_VERSION.ToString());
            }
        }

        public void SendEvent(string eventName)
        {
            Analytics.MonoSingleton<Flurry>.Instance.LogEvent(eventName);
        }

        public void SendEvent(string eventName, IDictionary<string, object> data)
        {
            // Each value is converted with ToString. For example, {"level": 3, "won": true}
            // becomes {"level": "3", "won": "True"}. Keys come from a dictionary, so they cannot
            // collide.
            var convertedData = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            Analytics.MonoSingleton<Flurry>.Instance.LogEvent(eventName, convertedData);
        }

        public void StartTimedEvet(string eventName, IDictionary<string, object> data)
        {
            var convertedData = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            // Opens a timed event. EndTimedEvet applies the same conversion and passes the event
            // to EndLogEvent.
            Analytics.MonoSingleton<Flurry>.Instance.BeginLogEvent(eventName, convertedData);
        }

        public void EndTimedEvet(string eventName, IDictionary<string, object> data)
        {
            var convertedData = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            Analytics.MonoSingleton<Flurry>.Instance.EndLogEvent(eventName, convertedData);
        }
    }
}

/*
 * Sends analytics to Flurry. Init turns on native logging for both platforms and, when a Flurry
 * instance exists, logs the app version and starts the session. The other methods call that same
 * instance without checking it, so Init with an existing instance has to come first. Event data
 * given as objects is turned into string maps before it reaches Flurry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
// ReSharper disable once RedundantUsingDirective
using UnityEngine.Analytics;

// ReSharper disable once CheckNamespace
namespace Dramevio.AnalyticsSystem
{
    public class FlurryAnalyticsPresentation : IAnalyticsPresentation
    {
        public void Init()
        {
            FlurryAndroid.SetLogEnabled(true);
            FlurryIOS.SetDebugLogEnabled(true);
            if (Flurry.Instance)
            {
                Flurry.Instance.LogAppVersion(Core.AppSettings.Instance.APP_VERSION.ToString());
                Flurry.Instance.SetLogLevel(LogLevel.Debug);
                Flurry.Instance.StartSession("YOUR_FLURRY_ANDROID_API_KEY", "YOUR_FLURRY_IOS_API_KEY");
            }
        }

        public void SetUserInfo(string id, string username, string email, string phone, System.DateTime? birthDate, UnityEngine.Analytics.Gender? gender)
        {
            // Name, email and phone are each logged as a separate event named after the field, not
            // as user properties.
            Flurry.Instance.LogUserID(id);

            Flurry.Instance.LogEvent("UserName", new Dictionary<string, string>{ { "UserName", username } });
            Flurry.Instance.LogEvent("Email", new Dictionary<string, string> { { "Email", email } });
            Flurry.Instance.LogEvent("Phone", new Dictionary<string, string>{ { "Phone", phone } });
            // Age in whole years starts from the difference in years and drops by one if this
            // year's birthday has not come yet. For example, someone born ten years ago but later
            // in the calendar than today starts at 10; the birth date is after today minus 10
            // years, so 9 is logged. birthDate must have a value.
            int age = DateTime.Today.Year - birthDate.Value.Year;
            if (birthDate.Value.Date > DateTime.Today.AddYears(-age)) age--;
            Flurry.Instance.LogUserAge(age);

            // Any gender other than Male or Female, including null, maps to Unspecified.
            UserGender flurryGender = UserGender.Unspecified;
            if (gender == UnityEngine.Analytics.Gender.Male)
            {
                flurryGender = UserGender.Male;
            }
            else if (gender == UnityEngine.Analytics.Gender.Female)
            {
                flurryGender = UserGender.Female;
            }

            Flurry.Instance.LogUserGender(flurryGender);
        }

        public void SendEvent(string eventName)
        {
            Flurry.Instance.LogEvent(eventName);
        }

        public void SendEvent(string eventName, IDictionary<string, object> data)
        {
            // Each value becomes its ToString text, so every value must be non-null, and a null
            // data dictionary makes ToDictionary throw.
            Dictionary<string, string> datavalue = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            Flurry.Instance.LogEvent(eventName, datavalue);
        }

        public void StartTimedEvent(string eventName, IDictionary<string, object> data)
        {
            Dictionary<string, string> datavalue = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            Flurry.Instance.BeginLogEvent(eventName, datavalue);
        }

        public void EndTimedEvent(string eventName, IDictionary<string, object> data)
        {
            Dictionary<string, string> datavalue = data.ToDictionary(item => item.Key, item => item.Value.ToString());
            Flurry.Instance.EndLogEvent(eventName, datavalue);
        }
    }
}

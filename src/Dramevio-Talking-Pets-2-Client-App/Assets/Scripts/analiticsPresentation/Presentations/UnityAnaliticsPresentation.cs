/*
 * Passes events straight to Unity Analytics CustomEvent without converting the data. Init and both
 * timed-event methods do nothing, so this presentation records no timed events.
 */
using System.Collections.Generic;
namespace Dramevio
{
    public class UnityAnaliticsPresentation : IAnaliticsPresentation
    {
        public UnityAnaliticsPresentation()
        {

        }

        public void Init() { }

        public void SendEvent(string eventName)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        }

        public void SendEvent(string eventName, IDictionary<string, object> data)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
        }

        public void StartTimedEvet(string eventName, IDictionary<string, object> data)
        {
        }

        public void EndTimedEvet(string eventName, IDictionary<string, object> data)
        {
        }
    }
}

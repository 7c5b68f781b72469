/*
 * Declares an analytics contract with one initialization call, plain and data-carrying event
 * sends, and paired start and end calls for timed events.
 */
using System.Collections.Generic;

namespace Dramevio
{
    public interface IAnaliticsPresentation
    {
        void Init();
        void SendEvent(string eventName);

        void SendEvent(string eventName, IDictionary<string, object> data);

        void StartTimedEvet(string eventName, IDictionary<string, object> data);

        void EndTimedEvet(string eventName, IDictionary<string, object> data);
    }
}

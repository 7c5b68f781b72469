/*
 * Forwards each trigger entry to OnTriggered with the name of the entering collider's GameObject.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class TriggerTransmitter : MonoBehaviour
    {
        public System.Action<string> OnTriggered;
        
        private void OnTriggerEnter(Collider other)
        {
            if(OnTriggered!=null)
            {
                OnTriggered(other.name);
            }
        }
    }
}

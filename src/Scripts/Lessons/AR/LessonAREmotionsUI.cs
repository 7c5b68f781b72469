/*
 * Hosts the emotion buttons and forwards clicked word IDs to subscribers.
 */
using UnityEngine;

namespace Dramevio.PreSchool.AR
{
    public class LessonAREmotionsUI : MonoBehaviour
    {
        public delegate void WordIdDelegate(string wordId);

        public WordIdDelegate onButtonClick;
        public GameObject buttonsParent;

        /// <summary>
        /// Does nothing if no handler is subscribed.
        /// </summary>
        public void OnButtonClick(string wordID)
        {
            if (onButtonClick != null)
            {
                onButtonClick(wordID);
            }
        }
    }
}

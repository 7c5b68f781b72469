using UnityEngine;

namespace DorneRen
{
    /// <summary>The app's speech recognition: knows the speech-scoring host (qasarHost) of the region's server and runs the recognitions' coroutines.</summary>
    public class AudioRecognitionManager : MonoBehaviour
    {
        public string QasarHost { get; private set; }

        public void SetQasarHost(string host)
        {
            QasarHost = host;
        }
    }
}

using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    /// <summary>The small spinning indicator shown while a request runs.</summary>
    public class LoadingSpin : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

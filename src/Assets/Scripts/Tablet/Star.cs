/*
 * Shows a star as full or empty by toggling its filling object; each star starts empty in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Star : MonoBehaviour
{
    [SerializeField] GameObject _filling;

    bool _full;

    void Awake()
    {
        Full = false;
    }

    public bool Full
    {
        get { return _full; }
        set
        {
            _full = value;
            _filling.SetActive(_full);
        }
    }
}

/*
 * Marks a toggle's state by turning its background image on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardRootToggleFullscreen : MonoBehaviour
{
    [SerializeField]
    private Image _background;
    
    public void SwitchEnabled(bool state)
    {
        _background.enabled = state;
    }
}

/*
 * Colours a tab toggle's caption and background from two inspector colour pairs:
 * SwitchEnabled(true) applies the enable colours and false applies the disable colours. All four
 * colours default to white, so unset pairs make no visible difference.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardRootToggle : MonoBehaviour
{
    [SerializeField]
    [Header("Text")]
    private Text _caption;

    [SerializeField]
    [Header("Background")]
    private Image _background;

    [SerializeField]
    private Color _textEnableColor = Color.white;

    [SerializeField]
    private Color _textDisableColor = Color.white;

    [SerializeField]
    private Color _backgroundEnableColor = Color.white;

    [SerializeField]
    private Color _backgroundDisableColor = Color.white;

    public void SwitchEnabled(bool state)
    {
        _caption.color = state ? _textEnableColor : _textDisableColor;
        _background.color = state ? _backgroundEnableColor : _backgroundDisableColor;
    }
}

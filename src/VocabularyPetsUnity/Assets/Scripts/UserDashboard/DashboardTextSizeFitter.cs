/*
 * Resizes a background image to fit its text, forcing a canvas update so preferredWidth is
 * current, then setting width to text width plus space while keeping the height.
 */
using UnityEngine;
using Dramevio.Common.Localization;
using UnityEngine.UI;

public class DashboardTextSizeFitter : MonoBehaviour
{
	[SerializeField]
	private Image _background;
	[SerializeField]
	private Text _text;

	public void SetBackgroundSize(float space)
	{
        Canvas.ForceUpdateCanvases();
        float w = _text.preferredWidth;
        float backgroundWidth = w + space;
		_background.rectTransform.sizeDelta = new Vector2(backgroundWidth, _background.rectTransform.sizeDelta.y);

	}
}

/*
 * Positions a dialog zone in the bottom-right or bottom-left screen corner according to its
 * serialized style, and shows the speaker sprite handed in by DialogActor. Awake and OnValidate
 * reapply the style, and BaloonPivot returns the pivot for that side.
 */
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool {
[ExecuteInEditMode]
public class DialogActorZone : MonoBehaviour
{
	private const float OFFSET = 150f;

	[SerializeField]
	private DialogActor.DialogActorStyle _style;

	[SerializeField]
	private Image _content;

	[SerializeField]
	private RectTransform _baloonPivotLeft;

	[SerializeField]
	private RectTransform _baloonPivotRight;

	public RectTransform BaloonPivot
	{
		get
		{
			switch (_style)
			{
				case DialogActor.DialogActorStyle.ZoomRight:
					return _baloonPivotRight;
				case DialogActor.DialogActorStyle.ZoomLeft:
					return _baloonPivotLeft;
			}
			// WorldSpace has no pivot and yields null.
			return null;
		}
	}

	private void Awake()
	{
		SetStyle(_style);
	}

	private void OnValidate()
	{
		SetStyle(_style);
	}

	public void SetStyle(DialogActor.DialogActorStyle style)
	{
		RectTransform rect = GetComponent<RectTransform>();
		switch (style)
		{
			case DialogActor.DialogActorStyle.ZoomRight:
				rect.anchorMax = new Vector2(1f, 0f);
				rect.anchorMin = new Vector2(1f, 0f);
				// With the anchor at the bottom-right corner, this moves the zone 150 units left
				// and 150 up from it; the left case mirrors this on x.
				rect.anchoredPosition = new Vector2(-OFFSET, OFFSET);
				break;
			case DialogActor.DialogActorStyle.ZoomLeft:
				rect.anchorMax = new Vector2(0f, 0f);
				rect.anchorMin = new Vector2(0f, 0f);
				rect.anchoredPosition = new Vector2(OFFSET, OFFSET);
				break;
		}
	}

	public void SetContent(Sprite sprite)
	{
		// Sets overrideSprite, so the Image's own sprite stays untouched and shows again if null
		// is passed.
		_content.overrideSprite = sprite;
	}
}
}

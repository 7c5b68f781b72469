/*
 * Holds the fox's corner zone and hands out balloon and dialog-bubble pivots sized to match the
 * fox zone size reported by FoxController, small or large. Awake registers this object as the
 * static Instance and places the zone in the bottom-right corner, so FoxController.Instance must
 * already exist by then. Each pivot property rereads the size on every access, so callers get the
 * matching set after a size change. The zone itself moves only when SetStyle is called again.
 */
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool {
[ExecuteInEditMode]
public class FoxZone : MonoBehaviour
{
	public enum FoxStyle
	{
		ZoomRight, 
		ZoomLeft
	}

	private const float OFFSET_SMALL = 150f;

	private const float OFFSET_BIG = 220f;

	[SerializeField]
	private RectTransform BaloonPivotLeftSmall;

	[SerializeField]
	private RectTransform BaloonPivotRightSmall;

	[SerializeField]
	private RectTransform BaloonPivotLeftTopSmall;

	[SerializeField]
	private RectTransform BaloonPivotRightTopSmall;

	[SerializeField]
	private RectTransform BaloonPivotLeftLarge;

	[SerializeField]
	private RectTransform BaloonPivotRightLarge;

	[SerializeField]
	private RectTransform BaloonPivotLeftTopLarge;

	[SerializeField]
	private RectTransform BaloonPivotRightTopLarge;

    [SerializeField]
    private RectTransform DialogBubbleLeftLarge;

    [SerializeField]
    private RectTransform DialogBubbleRightLarge;

    [SerializeField]
    private RectTransform DialogBubbleLeftSmall;

    [SerializeField]
    private RectTransform DialogBubbleRightSmall;

    public RectTransform BaloonPivotLeft
	{
		get
		{
			return (FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? BaloonPivotLeftSmall : BaloonPivotLeftLarge);
		}
	}

	public RectTransform BaloonPivotRight
	{
		get
		{
			return (FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? BaloonPivotRightSmall : BaloonPivotRightLarge);
		}
	}

	public RectTransform BaloonPivotLeftTop
	{
		get
		{
			return (FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? BaloonPivotLeftTopSmall : BaloonPivotLeftTopLarge);
		}
	}

	public RectTransform BaloonPivotRightTop
	{
		get
		{
			return (FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? BaloonPivotRightTopSmall : BaloonPivotRightTopLarge);
		}
	}

	/// <summary>
	/// Set in Awake to the most recently awakened instance; nothing here clears it.
	/// </summary>
	private static FoxZone s_instance;

	public static FoxZone Instance
	{
		get
		{
			return s_instance;
		}
	}

	private void Awake()
	{
		s_instance = this;
		SetStyle(FoxStyle.ZoomRight);
	}

	public void SetStyle(FoxStyle foxStyle)
	{
		RectTransform rect = GetComponent<RectTransform>();
		// Large zones sit further in, 220 units from the corner on each axis instead of 150.
		float offset = FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? OFFSET_SMALL : OFFSET_BIG;
		switch (foxStyle) {
		case FoxStyle.ZoomRight:
			rect.anchorMax = new Vector2(1f, 0f);
			rect.anchorMin = new Vector2(1f, 0f);
			rect.anchoredPosition = new Vector2(-offset, offset);
			break;
		case FoxStyle.ZoomLeft:
			rect.anchorMax = new Vector2(0f, 0f);
			rect.anchorMin = new Vector2(0f, 0f);
			rect.anchoredPosition = new Vector2(offset, offset);
			break;
		}
	}

	public RectTransform GetDialogBubblePivot(SpeechBalloon.Style bStyle)
	{
		// Picks the bubble on the side opposite the balloon style: a ZoomLeft balloon gets the
		// right bubble and every other style gets the left one, in the size matching the current
		// zone.
		return (FoxController.Instance.CurFoxZoneSize == FoxController.FoxZoneSize.Small ? (bStyle == SpeechBalloon.Style.ZoomLeft ? DialogBubbleRightSmall : DialogBubbleLeftSmall) : (bStyle == SpeechBalloon.Style.ZoomLeft ? DialogBubbleRightLarge : DialogBubbleLeftLarge));
	}
}
}

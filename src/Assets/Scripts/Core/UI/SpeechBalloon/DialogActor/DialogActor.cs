/*
 * Places a speaker's sprite either in the world on its own sprite renderer or, in the two zoom
 * styles, in a screen-corner zone from LocalUIObjects while the world renderer is blanked. The
 * Style setter applies the choice and runs from Start and OnValidate, so inspector edits show in
 * edit mode. BubbleRectTransform returns the balloon pivot of the chosen zone.
 */
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool {
[ExecuteInEditMode]
public class DialogActor : MonoBehaviour
{
	public enum DialogActorStyle
	{
		ZoomRight,
		ZoomLeft,
		WorldSpace
	}

	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	[SerializeField]
	private Sprite _sprite;

	[SerializeField]
	private DialogActorStyle _style = DialogActorStyle.WorldSpace;

	private DialogActorStyle _curStyle = DialogActorStyle.WorldSpace;

	public int ActorNumber = 1;

	private void Awake()
	{
	}

	private void Start()
	{
		Style = _style;
	}

	private void OnValidate()
	{
		Style = _style;
	}

	public Transform BubbleTransform()
	{
		return _spriteRenderer.transform;
	}

	public RectTransform BubbleRectTransform()
	{
		// Reads the serialized style, not the one last applied, and returns null for WorldSpace.
		switch (_style)
		{
			case DialogActorStyle.ZoomRight:
				return LocalUIObjects.Instance.DialogZoneRight.BaloonPivot;
			case DialogActorStyle.ZoomLeft:
				return LocalUIObjects.Instance.DialogZoneLeft.BaloonPivot;
		}
		return null;
	}

	public DialogActorStyle Style
	{
		get
		{
			return _curStyle;
		}
		set
		{
			_curStyle = value;
			// Switching to WorldSpace restores the world sprite but leaves any zone that was
			// activated earlier active.
			switch (value)
			{
				case DialogActorStyle.ZoomRight:
					LocalUIObjects.Instance.DialogZoneRight.gameObject.SetActive(true);
					_spriteRenderer.sprite = null;
					LocalUIObjects.Instance.DialogZoneRight.GetComponent<DialogActorZone>().SetContent(_sprite);
					break;
				case DialogActorStyle.ZoomLeft:
					LocalUIObjects.Instance.DialogZoneLeft.gameObject.SetActive(true);
					_spriteRenderer.sprite = null;
					LocalUIObjects.Instance.DialogZoneLeft.GetComponent<DialogActorZone>().SetContent(_sprite);
					break;
				case DialogActorStyle.WorldSpace:
					_spriteRenderer.sprite = _sprite;
					break;
			}
		}
	}
}
}

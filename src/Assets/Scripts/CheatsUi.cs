using UnityEngine;
using UnityEngine.UI;

/// <summary>The debug cheats menu: an open button in a screen corner; the menu has one button per registered cheat (named by its path).</summary>
public class CheatsUi : MonoBehaviour
{
	public enum ButtonPosition
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public static CheatsUi Instance { get; private set; }

	private Button _openButton;
	private GameObject _menu;

	public static void Init()
	{
		if (Instance != null)
			return;
		GameObject cheatsObject = new GameObject("CheatsUi", typeof(RectTransform));
		DontDestroyOnLoad(cheatsObject);
		Instance = cheatsObject.AddComponent<CheatsUi>();
	}

	private void Awake()
	{
		_openButton = new GameObject("CheatsButton", typeof(RectTransform)).AddComponent<Button>();
		_openButton.transform.SetParent(transform, false);
		_openButton.onClick.AddListener(() =>
		{
			if (_menu.activeSelf)
				Hide();
			else
				ShowMenu();
		});
		_menu = new GameObject("CheatsMenu", typeof(RectTransform));
		_menu.transform.SetParent(transform, false);
		_menu.SetActive(false);
	}

	public void SetOpenButtonAlign(ButtonPosition position)
	{
		bool right = position == ButtonPosition.TopRight || position == ButtonPosition.BottomRight;
		bool top = position == ButtonPosition.TopLeft || position == ButtonPosition.TopRight;
		RectTransform rect = (RectTransform)_openButton.transform;
		rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(right ? 1f : 0f, top ? 1f : 0f);
	}

	public void Hide()
	{
		_menu.SetActive(false);
	}

	private void ShowMenu()
	{
		foreach (Transform child in _menu.transform)
			Destroy(child.gameObject);
		foreach (var item in CheatsManager.Items)
		{
			Button button = new GameObject(item.Key, typeof(RectTransform)).AddComponent<Button>();
			button.transform.SetParent(_menu.transform, false);
			System.Action action = item.Value;
			button.onClick.AddListener(() => action());
		}
		_menu.SetActive(true);
	}

	private void Update()
	{
		foreach (var key in CheatsManager.Keys)
			if (Input.GetKeyDown(key.Key))
			{
				key.Value();
				return;
			}
	}
}

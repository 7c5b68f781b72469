using UnityEngine;
using UnityEngine.UI;

/// <summary>The debug cheats menu: an open button in a screen corner; the menu has one button per registered cheat, in a folder object per part of its path.</summary>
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
		Destroy(_menu);
		_menu = new GameObject("CheatsMenu", typeof(RectTransform));
		_menu.transform.SetParent(transform, false);
		foreach (var item in CheatsManager.Items)
		{
			Transform parent = _menu.transform;
			string[] names = item.Key.Split('/');
			for (int i = 0; i < names.Length - 1; i++)
			{
				Transform folder = parent.Find(names[i]);
				if (folder == null)
				{
					folder = new GameObject(names[i], typeof(RectTransform)).transform;
					folder.SetParent(parent, false);
				}
				parent = folder;
			}
			Button button = new GameObject(names[names.Length - 1], typeof(RectTransform)).AddComponent<Button>();
			button.transform.SetParent(parent, false);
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

/*
 * Asks the player about an update. A forced update shows only the OK button, and otherwise yes and
 * no buttons are shown. The answer is passed to the result callback after the window manager
 * finishes hiding the window.
 */
using System; 
using Dramevio.PreSchool.UI; 
using UnityEngine; 
using UnityEngine.UI; 
 
namespace Dramevio.PreSchool {
public class UpdateDialog : AnimatedWindow
{
	private Action<bool> _result;

	[SerializeField]
	private Button _okButton;

	[SerializeField]
	private Button _yesButton;

	[SerializeField]
	private Button _noButton;

	[SerializeField]
	private Text _mainText;

	public void Init(string updatesList, bool forceLoad, Action<bool> result)
	{
		_result = result;

		// An empty list keeps the text the label already has.
		if(!String.IsNullOrEmpty(updatesList)) {
			_mainText.text = updatesList;
		}

		if (forceLoad)
		{
			_yesButton.gameObject.SetActive(false);
			_noButton.gameObject.SetActive(false);
		}
		else
		{
			_okButton.gameObject.SetActive(false);
		}
	}

	public void OnYesButton()
	{
		HardwareBackable = true;
		App.Instance.WindowManager.HideWindow(() => { _result(true); });
	}

	public void OnNoButton()
	{
		HardwareBackable = true;
		App.Instance.WindowManager.HideWindow(() => { _result(false); });
	}
}
}

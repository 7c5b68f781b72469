/*
 * Startup flow that first waits for the splash screen. With a stored SPID it loads the main menu
 * scene at once. Without one it wipes any leftover user data and shows a region selector over a
 * blurred screenshot, and hiding that selector leads on to the main menu.
 */
using System.Collections;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Dramevio.PreSchool
{
	public class LoadMainMenuScene : MonoBehaviour
	{
		[SerializeField]
		private Transform _uiParent;

		[SerializeField]
		private AnimatedWindow _regionSelector;

		[SerializeField]
		private BluredBackground _bluredBackground;

		private void Start()
		{
			_bluredBackground.MakeScreenshot(false);
			StartCoroutine(StartLoad());
		}

		private IEnumerator StartLoad()
		{
			while (!SplashScreen.isFinished)
			{
				yield return null;
			}
			if (string.IsNullOrEmpty(AppSettings.Instance.SPID))
			{
				if (!string.IsNullOrEmpty(AppSettings.Instance.AuthSettings.UserID))
				{
					// A user ID without an SPID leaves login data behind, so cache and settings
					// are cleared before a region is chosen.
					App.ClearCache(true);
					AppSettings.Instance.Clear();
				}
				yield return new WaitForSeconds(2f);
				// The handler is attached before Show, so closing the selector always hides the
				// blur and changes scene.
				_regionSelector.OnHide += delegate
				{
					_bluredBackground.Hide();
					StartCoroutine(NavigateToMainMenu());
				};
				_bluredBackground.Show(canClose: false);
				yield return new WaitForSeconds(0.3f);
				_regionSelector.Show();
			}
			else
			{
				SceneManager.LoadScene("MainMenuScene");
			}
		}

		private IEnumerator NavigateToMainMenu()
		{
			yield return new WaitForSeconds(0.4f);
			SceneManager.LoadScene("MainMenuScene");
		}
	}
}

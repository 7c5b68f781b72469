// I1, I3: store purchase on the billing stand-in and licence-key activation, against the game server stand-in (needs it).
using System.Collections.Generic;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PurchaseAndLicenceTests
{
	// A window of the stack built from its type prefab (or blank), as the WindowManager prefab would hold it.
	internal static T Window<T>() where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
		GameObject go = prefab != null ? Object.Instantiate(prefab, App.Instance.WindowManager.transform) : new GameObject(typeof(T).Name);
		if (prefab == null)
		{
			go.SetActive(false);
			go.AddComponent<T>();
			Host.FillBlankReferences(go);
		}
		go.name = typeof(T).Name;
		return go.GetComponent<T>();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PurchaseReachesTheStoreAndEndsInTheGamesFailureDialog(bool storePaid)
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			Billing.Store.AnswerPaid = storePaid;
			try
			{
				var results = new List<PurchaseResult>();
				IAPManager.Instance.OnIAPStateChanged += (r, receipt) => results.Add(r);
				IAPWidget widget = Window<IAPWidget>();
				widget.gameObject.SetActive(true);
				widget.OnClick(new LicenceInfo { optionId = "1", venderId = "1", productId = "package_101_1", duration = "30" });
				game.Do("wait 2");

				Assert.Equal(new[] { storePaid ? PurchaseResult.Success : PurchaseResult.Failed }, results);
				Assert.False(string.IsNullOrEmpty(IAPManager.Instance.CurrentOrderID));
				Assert.IsType<Dialog>(App.Instance.WindowManager.LastWindowInStack);
				AccountFlow.AssertShows(game, "purchase_fail");
			}
			finally
			{
				Billing.Store.AnswerPaid = false;
			}
		}
	}

	[Fact]
	public void LicenceKeyIsRefused()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			App.Instance.WindowManager.ShowWindow(Window<InputLicenseWidget>());
			game.Do("wait 0.5");
			game.Do("type LicenseKey ABCD-1234");
			game.Do("click SubmitButton");
			game.Do("wait 2");

			Assert.IsType<Dialog>(App.Instance.WindowManager.LastWindowInStack);
			AccountFlow.AssertShows(game, "activate_license_error_license_not_exist");
		}
	}
}

// I1, I2, I3, I4, C11: store purchase on the billing stand-in, a phone bind leading to licence-key activation and its package rows, against the game server stand-in (needs it).
using System.Collections.Generic;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PurchaseAndLicenceTests
{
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
				game.Do("show IAPWidget");
				IAPWidget widget = (IAPWidget)App.Instance.WindowManager.LastWindowInStack;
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

	// The old flow (IAPFlow): payment options from the server, order, a paid store purchase goes on to PayResult, which the server refuses.
	[Fact]
	public void PaidPurchaseOfTheOldFlowAsksThePaymentResultAndShowsTheRefusal()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			var log = new List<string>();
			Application.logMessageReceived += (text, stack, type) => log.Add(text);
			Billing.Store.AnswerPaid = true;
			try
			{
				bool succeeded = false;
				CoroutinesManager.Async(IAPFlow.BuyPackage("101", () => succeeded = true));
				game.Do("wait 3");

				Assert.Contains("ShowResult - Fail", log);
				Assert.False(succeeded);
				AccountFlow.AssertShows(game, "iap_purchase_fail");
			}
			finally
			{
				Billing.Store.AnswerPaid = false;
			}
		}
	}

	[Fact]
	public void PhoneBindLeadsToTheLicenceWindowWhichRefusesAKey()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.SignInDemo(game);
			string phone = AccountFlow.NewPhone();
			game.Do("show PhoneBindWindow");
			game.Do("click _bindButton");
			AccountFlow.EnterPhoneAndCode(game, phone);
			Assert.IsType<InputLicenseWidget>(App.Instance.WindowManager.LastWindowInStack);
			game.Do("type LicenseKey ABCD-1234");
			game.Do("click SubmitButton");
			game.Do("wait 2");

			Assert.IsType<Dialog>(App.Instance.WindowManager.LastWindowInStack);
			AccountFlow.AssertShows(game, "activate_license_error_license_not_exist");
		}
	}

	[Fact]
	public void PackageRowsShowTheAddedDaysAndTakeOnlyTheKeysNumberOfPackages()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			game.Do("show ActivateSeveralPackagesWidget");
			var widget = (ActivateSeveralPackagesWidget)App.Instance.WindowManager.LastWindowInStack;
			widget.Init("ABCD-1234", new List<ActivateSeveralPackagesWidget.PackagePurchaseData> { new ActivateSeveralPackagesWidget.PackagePurchaseData("101", 30), new ActivateSeveralPackagesWidget.PackagePurchaseData("102", 30) }, 1);
			game.Do("click Row(Clone)");
			ActivatePackageController[] rows = widget.GetComponentsInChildren<ActivatePackageController>();

			Assert.Equal(ActivatePackageController.State.Selected, rows[0].GetState());
			Assert.False(rows[1].GetComponent<Button>().enabled);
			AccountFlow.AssertShows(game, "\"+ 30 ");
			game.Do("click ActivateButton");
			game.Do("wait 2");
			AccountFlow.AssertShows(game, "activate_license_error");
		}
	}
}

/*
 * Registers debug cheat controls with CheatsManager: persistent toggles backed by the static flags
 * declared here, a toggle group that places the cheats button, wallet request buttons and
 * time-scale buttons. The toggle lambdas read and write the static fields directly, so a toggle's
 * state is simply the current field value. Each wallet button shows the loading spinner, runs
 * AppDataProvider.Load with one receiver on the CoroutinesManager coroutine host, and hides the
 * spinner from the load's callback.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool.Network;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public static class GlobalCheats
	{
		public static bool IgnoreProgressBlocker;
		public static CheatsUi.ButtonPosition CheatsButtonPosition;
		public static bool SimulateTopicsUnlocked;
		public static bool ForceBirthday;
		public static bool ForceNewVersionTPUser;
		public static bool ForceOldVersionTPUser;
		public static int BlockerTimeOffset;
		public static ForceAllowedAuth ForceAllowedAuthentication;

		public enum ForceAllowedAuth
		{
			UseSPIDConfig,
			ForceMobile,
			ForceEmail,
		}

		public static void Register()
		{
			// Enum.GetNames returns names ordered by value, and the selected index is cast
			// straight back to ButtonPosition; this only lines up while the enum members keep the
			// values 0, 1, 2 and so on.
			var values = System.Enum.GetNames(typeof(CheatsUi.ButtonPosition)).ToList();
			CheatsManager.RegisterPersistentToggleGroup(
				"CheatPosition",
				values,
				() => (int) CheatsButtonPosition,
				v =>
				{
					// The button is realigned before the field is stored, so the on-screen
					// position follows every selection in the group.
					CheatsUi.Instance.SetOpenButtonAlign((CheatsUi.ButtonPosition) v);
					CheatsButtonPosition = (CheatsUi.ButtonPosition) v;
				});

			CheatsManager.RegisterButton("Toggle Console", () =>
			{
				UnitySingleton<App>.Instance.Console.Show(!UnitySingleton<App>.Instance.Console.Visible);
			});

			CheatsManager.RegisterPersistentToggle("Is Birthday",
				() => ForceBirthday,
				v => ForceBirthday = v);

			CheatsManager.RegisterPersistentToggle("Generic/Ignore Progress Blocker",
				() => IgnoreProgressBlocker,
				v => IgnoreProgressBlocker = v);

			// Force Old and Force New exclude each other: switching one on clears the other, while
			// switching one off leaves the other as it is, so both may be off but these toggles
			// never leave both on.
			CheatsManager.RegisterPersistentToggle("Old or new user/Force Old user",
				() => ForceOldVersionTPUser,
				v =>
				{
					ForceOldVersionTPUser = v;
					if (v)
						ForceNewVersionTPUser = false;
				});

			CheatsManager.RegisterPersistentToggle("Old or new user/Force New user",
				() => ForceNewVersionTPUser,
				v =>
				{
					ForceNewVersionTPUser = v;
					if (v)
						ForceOldVersionTPUser = false;
				});

			CheatsManager.RegisterButton("Wallet/Check Balance", TestWalletBalance);
			CheatsManager.RegisterButton("Wallet/Add 1 Star", () => TestDepositRequest(1));
			CheatsManager.RegisterButton("Wallet/Add 10 Stars", () => TestDepositRequest(10));
			CheatsManager.RegisterButton("Wallet/Add 100 Stars", () => TestDepositRequest(100));
			// Spend amounts are passed negative, e.g. Spend 10 Stars sends -10 to
			// WalletWithdrawReceiver.
			CheatsManager.RegisterButton("Wallet/Spend 1 Star", () => TestWithdrawRequest(-1));
			CheatsManager.RegisterButton("Wallet/Spend 10 Stars", () => TestWithdrawRequest(-10));
			// A method group on Wallet.Instance binds to whatever instance exists when Register
			// runs, not when the button is pressed.
			CheatsManager.RegisterButton("Wallet/Dump", Wallet.Instance.Dump);

			CheatsManager.RegisterButton("Time/Set time scale x 0.1", () => SetTimeScale(0.1f));
			CheatsManager.RegisterButton("Time/Set time scale x 0.25", () => SetTimeScale(0.25f));
			CheatsManager.RegisterButton("Time/Set time scale x 0.5", () => SetTimeScale(0.5f));
			CheatsManager.RegisterButton("Time/Set time scale x 1", () => SetTimeScale(1.0f));
			CheatsManager.RegisterButton("Time/Set time scale x 1.5", () => SetTimeScale(1.5f));
			CheatsManager.RegisterButton("Time/Set time scale x 2", () => SetTimeScale(2.0f));
			CheatsManager.RegisterButton("Time/Set time scale x 3", () => SetTimeScale(3.0f));
			CheatsManager.RegisterButton("Time/Set time scale x 5", () => SetTimeScale(5.0f));
			CheatsManager.RegisterButton("Time/Set time scale x 10", () => SetTimeScale(10.0f));
		}

		/// <summary>
		/// Only the position group is removed here; the other toggles and buttons registered above
		/// stay in place.
		/// </summary>
		public static void UnRegister()
		{
			CheatsManager.Unregister("CheatPosition");
		}

		private static void TestDepositRequest(int amount)
		{
			// The spinner is hidden in the completion callback whatever bool it receives, so one
			// Show is matched by one Hide per request.
			UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(
				new List<Common.DataManagment.IReceiver> {new WalletDepositReceiver(amount)},
				Common.DataManagment.DataLoadingType.Silent,
				b => { UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide(); }));
		}

		private static void TestWithdrawRequest(int amount)
		{
			UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

			var receiver = new WalletWithdrawReceiver(amount);
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(
				new List<Common.DataManagment.IReceiver> {receiver},
				Common.DataManagment.DataLoadingType.Silent,
				b => { UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide(); }));
		}

		private static void TestWalletBalance()
		{
			UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

			var receiver = new WalletBalanceReceiver();
			UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(
				new List<Common.DataManagment.IReceiver> {receiver},
				Common.DataManagment.DataLoadingType.Silent,
				b => { UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide(); }));
		}

		private static void SetTimeScale(float timeScale)
		{
			// Time.timeScale multiplies scaled time such as Time.deltaTime; 0.1 runs game time at
			// a tenth of real speed and 10 at ten times.
			Time.timeScale = timeScale;
		}
	}
}

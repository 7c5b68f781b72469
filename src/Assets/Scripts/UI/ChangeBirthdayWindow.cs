/*
 * Shows a date picker preset to the stored birth date and enables submit only for dates not after
 * now. On submit, the date goes as a ChangeUserInfoReceiver through AppDataProvider.Load as a
 * background sync, with the loading spinner shown. Success refreshes the main menu's user name
 * when that scene is active, then closes the window; failure only hides the spinner and keeps the
 * window open.
 */
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.Common.Requests;
using CommonResponseData = Dramevio.Common.Requests.Dashboard.ChangeUserInfoRequest.ChangeUserInfoReportData;
using Dramevio.Common.Requests.Dashboard;
using System;
using Dramevio.PreSchool.Network;
using Dramevio.Common.DataManagment;

namespace Dramevio.PreSchool.UI
{
	public class ChangeBirthdayWindow : AnimatedWindow
    {
        [SerializeField] private DatePicker _datePicker;
        [SerializeField] private Button _submitButton;


        protected override void Start()
        {
            base.Start();
            _submitButton.onClick.AddListener(SubmitBirthdate);

            _datePicker.Show(AppSettings.Instance.UserProfile.BirthDate);
        }

        private void SubmitBirthdate()
        {
            // The yyyy-MM-dd pattern gives a four-digit year and two-digit month and day.
            string birthdate = _datePicker.CurrentSelectedDate.ToString("yyyy-MM-dd");

            CommonResponseData changeInfo = new CommonResponseData { data = new CommonResponseData.Data { birthDate = birthdate } };

            var receiver = new ChangeUserInfoReceiver(changeInfo);

            // The spinner is shown before the coroutine starts, and both result branches hide it.
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver>
                {
                    receiver
                }, DataLoadingType.BackgroundSyncing,
                succsess =>
                {
                    if (succsess)
                    {
                        if (Scene.Instance is MainMenuScene)
                        {
                            (Scene.Instance as MainMenuScene).AssignUserName();
                        }
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        UnitySingleton<App>.Instance.WindowManager.HideWindow();
                    }
                    else
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                })
            );
        }

        private void Update()
        {
            // Re-evaluated every frame so the button follows picker changes; any selection later
            // than the current local time disables it.
            _submitButton.interactable = _datePicker.CurrentSelectedDate <= System.DateTime.Now;
        }
    }

}

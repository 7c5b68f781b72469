/*
 * Lets a new user pick a username after email verification, and asks the server whether the name
 * is free before moving on. Init receives the verified contact and a suggested name. The submit
 * button is enabled only when the text has at least 3 characters. On submit a
 * CheckUsernameExistsReceiver is loaded while a loading spinner shows. A free name hides this
 * window and opens CreatePasswordWindow through InitForEmail with the contact and name; a taken
 * name or a failed load shows a localized error dialog.
 */
using System.Collections.Generic;
using Dramevio.Common;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.PreSchool.Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class CreateUsernameWindow : AnimatedWindow
    {
        [Space]
        [Header("Create Username")]
        [SerializeField] private GameObject _panel;
        [SerializeField] private InputField _usernameInputField;
        [SerializeField] private Button _submitButton;

        private string _contact;
        private string _username;

        protected override void Start()
        {
            base.Start();
            _submitButton.onClick.AddListener(SubmitButtonClick);
            // This is checked once here, so a short name set by Init stays blocked: "ab" leaves
            // the button off and "abc" turns it on.
            _submitButton.interactable = _usernameInputField.text.Length > 2;
            _usernameInputField.onValueChanged.AddListener(UsernameValidator);
        }

        private void UsernameValidator(string value)
        {
            _submitButton.interactable = value.Length > 2;
        }

        private void SubmitButtonClick()
        {
            // The name is copied now because ShowPasswordWindow reads _username later, after the
            // asynchronous check finishes.
            _username = _usernameInputField.text;
            App.Instance.WindowManager.CurrentLoadingSpin.Show();
            var checkUsernameExistsReceiver = new CheckUsernameExistsReceiver(_username);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { checkUsernameExistsReceiver }, DataLoadingType.Sync, success =>
            {
                if (success)
                {
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    if (checkUsernameExistsReceiver.Response.exist)
                    {
                        // Disabling makes the user edit the name; UsernameValidator turns the
                        // button back on at the next change that leaves 3 or more characters.
                        _submitButton.interactable = false;
                        ShowErrorMessageDialog("register_wnd_username_exists_error_message");
                    }
                    else
                    {
                        ShowPasswordWindow();
                    }
                }
                else
                {
                    AnalyticsService.ServerErrorEvent(checkUsernameExistsReceiver.Request.FullRequestUrl);
                    App.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    ShowErrorMessageDialog("error");
                }
            }));
        }

        public void Init(string contact, string username = null)
        {
            _contact = contact;
            _usernameInputField.text = username;
            // This enables the button without checking length, so a null or short suggestion is
            // still submittable until the text is next edited.
            _submitButton.interactable = true;
        }

        private void ShowPasswordWindow()
        {
            App.Instance.WindowManager.HideWindow(() =>
            {
                var pswdWindow = App.Instance.WindowManager.ShowWindow(App.Instance.WindowManager.WindowCreatePassword, false);
                (pswdWindow as CreatePasswordWindow).InitForEmail(_contact, _username);
            }, false);
        }

        private void ShowErrorMessageDialog(string message)
        {
            Dialog.ShowMessageDialog(LocalizationManager.GetString("talkingPetsUI", "error"),
                LocalizationManager.GetString("talkingPetsUI", message)
                , Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () => { App.Instance.WindowManager.HideWindow(null, false); });
        }
    }
}

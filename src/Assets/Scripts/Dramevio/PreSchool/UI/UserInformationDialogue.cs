/*
 * Drives one reusable modal window in three modes: editing the user's nickname, looking up a class
 * by a typed numeric ID, and confirming a join to that class. Each static Show method opens the
 * shared WindowUserInfoDialog through the window manager. It then sets which labels, input box and
 * button container are visible, fills in localized text, and binds the single button to one
 * handler. Each handler plays a tap sound, shows the loading spinner and runs one receiver through
 * AppDataProvider.Load on the CoroutinesManager, hiding the spinner in the callback on success and
 * on failure. A successful lookup reopens the window in join mode with the typed ID, which is kept
 * in _classId for the join request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Dramevio.PreSchool.Network;
using Dramevio.Common.Requests.Dashboard;
using Dramevio.Common.Localization;
using Dramevio.Common.DataManagment;
using Dramevio.Core;
using UnityEngine.Timeline;

namespace Dramevio.PreSchool.UI
{
    /// <summary>
    /// All three modes share the same serialized controls, so every Show method sets the visibility
    /// of the top label, input box, class info group and both button containers itself rather than
    /// relying on whatever the previous mode left.
    /// </summary>
    public class UserInformationDialogue : Dramevio.PreSchool.UI.AnimatedWindow
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _topLabel;

        /// <summary>
        /// Groups the class name and class ID rows; only the join mode turns it on.
        /// </summary>
        [SerializeField] private GameObject _classInfoObjs;
        [SerializeField] private Text _classNameLabel;
        [SerializeField] private Text _className;
        [SerializeField] private Text _classIDLabel;
        [SerializeField] private Text _classID;

        /// <summary>
        /// Shared input that holds the nickname in edit mode and the class ID in lookup mode; join
        /// mode hides it.
        /// </summary>
        [SerializeField] private InputField _editBox;

        /// <summary>
        /// Every mode shown here enables the one-button container and disables the two-button
        /// container.
        /// </summary>
        [SerializeField] private GameObject _oneButtonContainer;
        [SerializeField] private GameObject _twoButtonContainer;

        [SerializeField] private Text _oneButtonLabel;
        [SerializeField] private Text _leftButtonLabel;
        [SerializeField] private Text _rightButtonLabel;

        /// <summary>
        /// Localization table that every key below is looked up in through
        /// LocalizationManager.GetString.
        /// </summary>
        private const string DICTIONARY = "talkingPetsUI";

        private const string EDIT_NICK_TITLE = "edit_nickname_title";
        private const string EDIT_NICK_HINT = "edit_nickname_hint";
        private const string EDIT_NICK_LABEL = "edit_nickname_label";

        private const string CONFIRM_CAPTION = "confirm";

        private const string CLASS_INFO_TITLE = "class_info_title";
        private const string CLASS_INFO_HINT = "class_info_hint";
        private const string CLASS_INFO_LABEL = "class_info_label";
        private const string CLASS_INFO_NOT_FOUND = "class_info_not_found_class";
        private const string CLASS_INFO_WRONG_SCHOOL = "class_info_not_in_this_school";
        private const string SUBMIT_CAPTION = "submit";

        private const string JOIN_CLASS_TITLE = "join_class_title";
        private const string JOIN_CLASS_LABEL = "join_class_label";
        private const string JOIN_CLASS_ID_LABEL = "join_class_id_label";

        /// <summary>
        /// ID of the class to join. It stays empty until ShowJoinClassDialog stores it, and
        /// OnJoinClass reads it when the confirm button is pressed.
        /// </summary>
        private string _classId = string.Empty;

        private static Action<bool> bum;
        private static Action<bool> bun;

        /// <summary>
        /// Opens the window in nickname mode. The input is pre-filled with the profile's current
        /// nickname, so confirming without edits sends the same name back.
        /// </summary>
        public static UserInformationDialogue ShowNicknameEdit()
        {
            UserInformationDialogue uiDialog = UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowUserInfoDialog, true) as UserInformationDialogue;
            uiDialog._title.text = LocalizationManager.GetString(DICTIONARY, EDIT_NICK_TITLE);
            uiDialog._topLabel.text = LocalizationManager.GetString(DICTIONARY, EDIT_NICK_LABEL);
            uiDialog._topLabel.gameObject.SetActive(true);
            uiDialog._editBox.gameObject.SetActive(true);

            uiDialog._classInfoObjs.gameObject.SetActive(false);

            uiDialog._editBox.text = AppSettings.Instance.UserProfile.NickName;
            uiDialog._editBox.placeholder.GetComponent<Text>().text = LocalizationManager.GetString(DICTIONARY, EDIT_NICK_HINT);


            uiDialog._oneButtonContainer.SetActive(true);
            uiDialog._twoButtonContainer.SetActive(false);
            uiDialog._oneButtonLabel.text = LocalizationManager.GetString(DICTIONARY, CONFIRM_CAPTION);

            // The button persists between modes and Unity's onClick keeps every listener added to
            // it, so clearing first keeps an earlier mode's handler from also firing.
            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.AddListener(uiDialog.OnChangeNimck);
            return uiDialog;
        }

        /// <summary>
        /// Opens the window in lookup mode, where the typed text becomes the class ID sent by
        /// OnAddCheckClassButton.
        /// </summary>
        public static UserInformationDialogue ShowClassInfoDialog()
        {
            UserInformationDialogue uiDialog = UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowUserInfoDialog, true) as UserInformationDialogue;
            uiDialog._title.text = LocalizationManager.GetString(DICTIONARY, CLASS_INFO_TITLE);
            uiDialog._topLabel.text = LocalizationManager.GetString(DICTIONARY, CLASS_INFO_LABEL);
            uiDialog._topLabel.gameObject.SetActive(true);
            uiDialog._editBox.gameObject.SetActive(true);

            uiDialog._classInfoObjs.gameObject.SetActive(false);

            uiDialog._editBox.placeholder.GetComponent<Text>().text = LocalizationManager.GetString(DICTIONARY, CLASS_INFO_HINT);
            // Limits typing to integers because the text is passed unchanged to
            // GetClassinfoReceiver as the ID.
            uiDialog._editBox.contentType = InputField.ContentType.IntegerNumber;

            uiDialog._oneButtonContainer.SetActive(true);
            uiDialog._twoButtonContainer.SetActive(false);
            uiDialog._oneButtonLabel.text = LocalizationManager.GetString(DICTIONARY, SUBMIT_CAPTION);

            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.AddListener(uiDialog.OnAddCheckClassButton);
            return uiDialog;
        }

        /// <summary>
        /// Opens the window in join mode. The name and ID come from the lookup result, and the
        /// input box is hidden because nothing is typed here.
        /// </summary>
        public static UserInformationDialogue ShowJoinClassDialog(string className, string classId)
        {
            UserInformationDialogue uiDialog = UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowUserInfoDialog, true) as UserInformationDialogue;
            uiDialog._title.text = LocalizationManager.GetString(DICTIONARY, JOIN_CLASS_TITLE);

            uiDialog._topLabel.gameObject.SetActive(false);
            uiDialog._classInfoObjs.gameObject.SetActive(true);

            uiDialog._className.text = className;
            uiDialog._classID.text = classId;
            uiDialog._classNameLabel.text = LocalizationManager.GetString(DICTIONARY, JOIN_CLASS_LABEL);
            uiDialog._classIDLabel.text = LocalizationManager.GetString(DICTIONARY, JOIN_CLASS_ID_LABEL);

            uiDialog._editBox.gameObject.SetActive(false);

            uiDialog._oneButtonContainer.SetActive(true);
            uiDialog._twoButtonContainer.SetActive(false);
            uiDialog._oneButtonLabel.text = LocalizationManager.GetString(DICTIONARY, CONFIRM_CAPTION);

            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            uiDialog._oneButtonContainer.GetComponentInChildren<Button>().onClick.AddListener(uiDialog.OnJoinClass);

            // OnJoinClass reads this field, not the displayed _classID text, so the request uses
            // the ID passed in even if the label changes.
            uiDialog._classId = classId;

            return uiDialog;
        }

        /// <summary>
        /// Sends the typed nickname as a ChangeUserInfoRequest payload through a
        /// ChangeUserInfoReceiver. The text is sent as typed.
        /// </summary>
        private void OnChangeNimck()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();
            string newUserNick = _editBox.text;
            ChangeUserInfoRequest.ChangeUserInfoReportData request = new ChangeUserInfoRequest.ChangeUserInfoReportData()
            {
                data = new ChangeUserInfoRequest.ChangeUserInfoReportData.Data()
                {
                    nickName = newUserNick
                }
            };

            ChangeUserInfoReceiver receiver = new ChangeUserInfoReceiver(request);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { receiver },
                    DataLoadingType.FullLoad, delegate (bool isSuccess)
                    {
                        // On success, the main menu's name display is refreshed only when the
                        // current scene is a MainMenuScene; in other scenes the dialog just
                        // closes. On failure only the spinner is hidden, so the dialog stays open
                        // with the typed text for another try.
                        if (isSuccess)
                        {
                            if (Scene.Instance is MainMenuScene)
                            {
                                ((Scene.Instance) as MainMenuScene).AssignUserName();
                            }

                            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                            UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                        }
                        else
                        {
                            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        }
                    }));
        }

        /// <summary>
        /// Looks up the class whose ID was typed. The result decides between an error message and
        /// the join dialog.
        /// </summary>
        private void OnAddCheckClassButton()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

            string classId = _editBox.text;

            GetClassinfoReceiver receiver = new GetClassinfoReceiver(classId);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { receiver },
                    DataLoadingType.FullLoad, delegate (bool isSuccess)
                {
                    if (isSuccess)
                    {
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();

                        // A load that reports success can still carry an error code in
                        // RequestResult. Codes 4 and 10 each log a failed analytics event with the
                        // code and a label, then show a red message whose Ok button closes this
                        // window. Any other code counts as found. For example, typed "123" with
                        // errorCode 0 logs success and opens ShowJoinClassDialog(className,
                        // "123").
                        if (receiver.RequestResult.errorCode == 4)
                        {
                            AnalyticsService.GetClassInfoRequest(new AnalyticsService.RequestResultTemplate(false, receiver.RequestResult.errorCode.ToString(), "Class Info Not Found"), null);
                            Dialog.ShowMessageDialog(LocalizationManager.GetString(DICTIONARY, "message"), LocalizationManager.GetString(DICTIONARY, CLASS_INFO_NOT_FOUND),
                                                 Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                                                 {
                                                     UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                                                 }
                                            );
                        }
                        else if (receiver.RequestResult.errorCode == 10)
                        {
                            AnalyticsService.GetClassInfoRequest(new AnalyticsService.RequestResultTemplate(false, receiver.RequestResult.errorCode.ToString(), "Wrong School"), null);
                            Dialog.ShowMessageDialog(LocalizationManager.GetString(DICTIONARY, "message"), LocalizationManager.GetString(DICTIONARY, CLASS_INFO_WRONG_SCHOOL),
                                                 Dialog.WindowStyle.Red, Dialog.ButtonType.Ok, () =>
                                                 {
                                                     UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                                                 }
                                            );
                        }
                        else
                        {
                            AnalyticsService.GetClassInfoRequest(new AnalyticsService.RequestResultTemplate(true, null, null), null);
                            // Closes this dialog before ShowJoinClassDialog opens the same window
                            // type again in join mode.
                            UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                            ShowJoinClassDialog(receiver.RequestResult.className, classId);
                        }
                    }
                    else
                    {
                        // On a failed load no message is shown here; the lookup dialog stays open
                        // for another attempt.
                        UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                    }
                }));
        }

        /// <summary>
        /// Sends the join request for the stored _classId. It closes the window only when the load
        /// succeeds; on failure just the spinner is hidden.
        /// </summary>
        private void OnJoinClass()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");
            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Show();

            JoinClassReceiver receiver = new JoinClassReceiver(_classId);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(AppDataProvider.Load(new List<IReceiver> { receiver },
                    DataLoadingType.FullLoad, delegate (bool isSuccess)
                    {
                        if (isSuccess)
                        {
                            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                            UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
                        }
                        else
                        {
                            UnitySingleton<App>.Instance.WindowManager.CurrentLoadingSpin.Hide();
                        }
                    }));
        }
    }
}

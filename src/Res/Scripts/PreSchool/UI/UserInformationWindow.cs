/*
 * Fills a user-profile window from AppSettings.Instance.UserProfile each time it is enabled,
 * showing name, nickname, phone, birth date and one row per class cloned from a template object.
 * The button handlers open other windows or dialogs. The phone handler opens the phone-entry
 * window and, on verification success, refreshes the phone text and button label.
 * _needToBindThePhone is set by Init from whether the stored phone is empty, and it picks the
 * labels for both the phone button and the entry window's continue button. The class list layout
 * is finished by a coroutine that resizes the container, resets its position and re-enables
 * scrolling over several frames.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UserInformationWindow : Dramevio.PreSchool.UI.AnimatedWindow
{
    [SerializeField]
    private Text _userName;
    [SerializeField]
    private Text _userNick;
    [SerializeField]
    private Text _userPhone;
    [SerializeField]
    private Text _phoneButtonText;
    [SerializeField]
    private Text _birthDate;
    [SerializeField]
    private Text _birthDateButtonText;
    [SerializeField]
    private RectTransform _classesContainer;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private GameObject _classGO;


    [SerializeField]
    private float _verticalOffset = 200;

    private bool _needToBindThePhone = false;


    private void OnEnable()
    {
        Init();
    }

    public void OnChangeNickButton()
    {
        UserInformationDialogue.ShowNicknameEdit();
    }

    public void OnChangePhoneButton()
    {
        Debug.Log(_needToBindThePhone ? "Bind phone flow" : "Change phone flow");

        Dramevio.PreSchool.UI.EnterPhoneWindow win = UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.WindowEnterPhone, true) as Dramevio.PreSchool.UI.EnterPhoneWindow;
        // IsBinding is set to true in both the bind and the change flow; only the continue label
        // differs between them.
        win.IsBinding = true;

        win.ContinueButtonLocalization.SetLocalizationId("talkingPetsUI", _needToBindThePhone ? "register_verification_wnd_precaution_phone" : "user_info_change_button");

        // Re-reads the filtered phone from the profile and clears the bind flag, so the next press
        // of the button takes the change flow.
        win.OnVerificationSuccess = () =>
        {
            _userPhone.text = Dramevio.Core.UserProfileUtils.FilteredPhone();
            _phoneButtonText.text = Dramevio.Common.Localization.LocalizationManager.GetString("talkingPetsUI", "user_info_change_button");
            _needToBindThePhone = false;

            UnitySingleton<App>.Instance.WindowManager.HideWindow(null, false);
        };
    }

    public void OnChangeBirthdateClicked()
    {
        UnitySingleton<App>.Instance.WindowManager.ShowWindow(UnitySingleton<App>.Instance.WindowManager.ChangeBirthdayWindow, true);
    }

    public void OnAddClassButton()
    {
        UserInformationDialogue.ShowClassInfoDialog();
    }

    public void Init()
    {
        AppSettings.UserProfileSettings userProfile = AppSettings.Instance.UserProfile;
        _userName.text = Dramevio.Core.UserProfileUtils.FilteredUserName();
        _userNick.text = userProfile.NickName;

        _needToBindThePhone = string.IsNullOrEmpty(userProfile.Phone);
        _userPhone.text = _needToBindThePhone ? string.Empty : Dramevio.Core.UserProfileUtils.FilteredPhone();
        _phoneButtonText.text = Dramevio.Common.Localization.LocalizationManager.GetString("talkingPetsUI", _needToBindThePhone ? "register_verification_wnd_precaution_phone" : "user_info_change_button");

        DateTime? birthDate = userProfile.BirthDate;
        if (birthDate.HasValue)
        {
            // The month name comes from the invariant culture, so it does not follow the device
            // language: a birth date of 7 March 2015 shows as "Mar 7 2015".
            string month = CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(birthDate.Value.Month);
            _birthDate.text = string.Format("{0} {1} {2}", month, birthDate.Value.Day, birthDate.Value.Year);
            _birthDateButtonText.text = Dramevio.Common.Localization.LocalizationManager.GetString("talkingPetsUI", "user_info_change_button");
        }
        else
        {
            _birthDate.text = string.Empty;
            _birthDateButtonText.text = Dramevio.Common.Localization.LocalizationManager.GetString("talkingPetsUI", "user_info_set_button");
        }

        // Removes rows left from an earlier Init so that re-enabling the window does not duplicate
        // them; the template is skipped in case it sits in the container. Unity's Destroy takes
        // effect at the end of the frame, so the child loop is not disturbed.
        foreach (Transform row in _classesContainer)
            if (row.gameObject != _classGO)
                Destroy(row.gameObject);
        // Scrolling stays off while rows are rebuilt; SetNormalPosition turns it back on.
        _scrollRect.inertia = false;
        _scrollRect.enabled = false;

        int classCount = 0;
        List<AppSettings.UserProfileSettings.StudyClass> classes = userProfile.Classes;
        foreach (AppSettings.UserProfileSettings.StudyClass c in classes)
        {
            GameObject newClass = Instantiate(_classGO);
            Text text = newClass.GetComponentInChildren<Text>();
            text.text = c.name;
            newClass.transform.SetParent(_classesContainer, false);
            // Each clone is shifted down by _verticalOffset times its index from the local
            // position it keeps after SetParent with worldPositionStays false: with an offset of
            // 200, the third class sits 400 units below the first.
            newClass.transform.localPosition -= new Vector3(0, _verticalOffset * classCount, 0);
            // Activated explicitly, so the clone shows even if the template object is inactive.
            newClass.SetActive(true);
            classCount++;
        }

        // The content height is the row count times the offset, e.g. 3 classes at 200 gives 600;
        // with no classes the height is 0.
        StartCoroutine(SetNormalPosition(classCount * _verticalOffset));
    }

    /// <summary>
    /// Resizes the container, then waits two frames before moving it back to the origin and two
    /// more before restoring ScrollRect and its inertia, so each step runs after the previous
    /// layout change has been applied.
    /// </summary>
    IEnumerator SetNormalPosition(float height)
    {
        _classesContainer.sizeDelta = new Vector2(_classesContainer.sizeDelta.x, height);
        yield return null;
        yield return null;
        _classesContainer.anchoredPosition = new Vector2(0, 0);
        yield return null;
        yield return null;
        _scrollRect.inertia = true;
        _scrollRect.enabled = true;
    }
}

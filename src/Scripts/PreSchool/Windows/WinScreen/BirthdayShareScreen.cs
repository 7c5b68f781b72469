/*
 * Fills a birthday card with the user's name, an age sentence and a cake texture. On the share
 * button it builds a server link carrying name, age and SPID, logs an analytics share event and
 * passes the link, with a thumbnail loaded from Resources, to the WeChat controller. Init must run
 * before sharing, since Share reads the age field and the texts that Init sets.
 */
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.ShareScreens;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.ShareScreens {
    public class BirthdayShareScreen : AnimatedWindow {

        private const string SHARE_URL_FORMAT = "/service/birthdaySharedScreen.jsp?username={0}&age={1}&spId={2}";

        private const string THUMB_PATH = "BirthdayCake/Sprites/birthdayThumb";

        [SerializeField]
        private Text _userName;

        [SerializeField]
        private Text _ageText;

        [SerializeField]
        private RawImage _cakeIcon;

        [SerializeField]
        private Button _shareButton;

        private int _age;

        public void Init(int age, Texture2D tex) {

            this._age = age;

            if (string.IsNullOrEmpty(AppSettings.Instance.UserProfile.NickName))
                _userName.text = UserProfileUtils.FilteredUserName();
            else
                _userName.text = AppSettings.Instance.UserProfile.NickName;

            // This sentence also serves as the message body of the shared link in Share.
            _ageText.text = LocalizationManager.GetString("birthday_cake_i_am") + " " + age + " " + LocalizationManager.GetString("birthday_cake_today") + "!";
            _cakeIcon.texture = tex;

            _shareButton.onClick.AddListener(Share);
        }

        private void Share() {

            Texture2D icon = Resources.Load<Texture2D>(THUMB_PATH);
            // The displayed name, not the profile field, goes into the URL; the format string is
            // appended to apiHost before formatting.
            string url = string.Format(App.Instance.ServerInfo.apiHost + SHARE_URL_FORMAT, _userName.text, _age, AppSettings.Instance.SPID);

            AnalyticsService.ShareEvent(AppSettings.Instance.AuthSettings.UserID, "Birthday Cake", url);

            App.Instance.WeChatController.ShareLink(false, icon, LocalizationManager.GetString("birthday_cake_happy_birthday"), _ageText.text, url);
        }
    }
}

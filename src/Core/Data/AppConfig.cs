/*
 * Build-wide configuration stored as a Unity asset and read through a lazily loaded singleton. It
 * holds store, debug and IAP flags plus serialized tables, and picks values from them at run time.
 * The WeChat key comes from the Store and Debug flags. Allowed login methods come from debug
 * cheats first, then a per-SPID override, then the defaults. Package settings and visibility are
 * found by package id, with an optional per-SPID visibility table. The computed properties are
 * kept out of Json.NET serialization.
 */
using System;
using System.Collections.Generic;
using Dramevio.PreSchool;

namespace Dramevio.Core
{
    [Serializable]
    public class AppConfig : UnityEngine.ScriptableObject
    {
        #region Static members

        private static AppConfig _instance;

        public static AppConfig Instance
        {
            get
            {
                // Resources.Load returns null if no asset named AppConfig exists under a Resources
                // folder, and in that case the load is tried again on every access.
                if (_instance == null)
                {
                    _instance = UnityEngine.Resources.Load<AppConfig>("AppConfig");
                }

                return _instance;
            }
        }

        #endregion
        
        public bool Store;
            [UnityEngine.SerializeField] private ServerAuthMethods _allowedAuth = new ServerAuthMethods();
            [UnityEngine.SerializeField] private WeChatKeysSettings _weChatSettings = new WeChatKeysSettings();

        public IAPSettings IAP;

        //Debug behaviour
        public bool Debug;
        public bool NetworkDebug;
        [UnityEngine.SerializeField] private List<PackageSettings> _packagesSettings = new List<PackageSettings>();
        [UnityEngine.SerializeField] private PackageVisibilitySettings _packageVisibilitySettings = new PackageVisibilitySettings();

        [Newtonsoft.Json.JsonIgnore]
        public string WeChatAppKey
        {
            get
            {
                // Store takes precedence over Debug, so with both set the store key is returned.
                if (Store)
                {
                    return _weChatSettings.WeChatKeyStore;
                }

                if (Debug)
                {
                    return _weChatSettings.WeChatKeyEnterpriseDebug;
                }

                return _weChatSettings.WeChatKeyEnterpriseRelease;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public AllowedAuth AllowedAuthMethods
        {
            get
            {
                // Cheat overrides apply only in debug mode. ForceMobile allows WeChat, mobile and
                // username but not email; ForceEmail allows WeChat, email and username but not
                // mobile. Any other cheat value falls through.
                if (Debug)
                {
                    switch (GlobalCheats.ForceAllowedAuthentication)
                    {
                        case GlobalCheats.ForceAllowedAuth.ForceMobile:
                            return new AllowedAuth(true, true, false, true);
                        case GlobalCheats.ForceAllowedAuth.ForceEmail:
                            return new AllowedAuth(true, false, true, true);
                    }
                }

                // The first custom entry whose SPID equals the current SPID wins; otherwise the
                // defaults are used.
                if (_allowedAuth.CustomAuthMethods.Exists(AuthParams => AuthParams.SPID == AppSettings.Instance.SPID))
                {
                    return _allowedAuth.CustomAuthMethods.Find(AuthParams => AuthParams.SPID == AppSettings.Instance.SPID).AllowedAuthMethods;
                }

                return _allowedAuth.DefaultAuthMethods;
            }
        }

        public PackageSettings GetPackageSettings(string packageID)
        {
            // PackageSettings is a struct, so an unknown id yields a default value with a null ID
            // and both flags false rather than null.
            return _packagesSettings.Find(settings => settings.ID == packageID);
        }

        public PackageVisibilitySettings.PackageVisibilitySetting GetPackageVisibilitySettings(string packageID, string spidID = null)
        {
            string spid = spidID;

            // A null or empty spidID falls back to the current app SPID.
            if (string.IsNullOrEmpty(spid))
            {
                spid = AppSettings.Instance.SPID;
            }

            bool hasCustomSettings = _packageVisibilitySettings.CustomPackageVisibility.Exists(packageParams => packageParams.SPID == spid);

            // A matching SPID entry replaces the default table entirely. A package missing from
            // that entry's list gets a default struct, whose Visibility is VisibleForAllUsers,
            // rather than its setting from the default table.
            if (hasCustomSettings)
            {
                return _packageVisibilitySettings.CustomPackageVisibility.Find(s => s.SPID == spid).Visibility.Find(p => p.PackageID == packageID);
            }

            return _packageVisibilitySettings.DefaultPackageVisibility.Find(p => p.PackageID == packageID);
        }

        public enum IAPSettings
        {
            Disabled,               //No IAP will be available
            Enabled,                //Standard IAP via market services
            EnabledWithSandbox,     //Allow to use mock IAP for test purposes
        }

        /// <summary>
        /// Per-package options looked up by ID through GetPackageSettings.
        /// </summary>
        [Serializable]
        public struct PackageSettings
        {
            public string ID;
            public bool SplitByDays;
            public bool RewardScreenAvailable;
        }

        public enum PackageVisibility
        {
            VisibleForAllUsers,     //Package always visible.
            VisibleForOldUsers,     //Visible if user started using app earlier or installed this package.
            VisibleForOwnedUsers,   //Visible if user has this package.
        }

        [Serializable]
        public struct PackageVisibilitySettings
        {
            public List<PackageVisibilitySetting> DefaultPackageVisibility;
            public List<SpidPackageVisibilitySettings> CustomPackageVisibility;

            [Serializable]
            public struct PackageVisibilitySetting
            {
                public string PackageID;
                public PackageVisibility Visibility;
            }

            [Serializable]
            public struct SpidPackageVisibilitySettings
            {
                public string SPID;
                public List<PackageVisibilitySetting> Visibility;
            }
        }

        [Serializable]
        public struct AllowedAuth
        {
            public bool WeChat;
            public bool Mobile;
            public bool Email;
            public bool UserName;

            /// <summary>
            /// Argument order is WeChat, Mobile, Email, UserName, as the cheat overrides above use
            /// it.
            /// </summary>
            public AllowedAuth(bool weChat, bool mobile, bool email, bool userName)
            {
                WeChat = weChat;
                Mobile = mobile;
                Email = email;
                UserName = userName;
            }
        }

        [Serializable]
        private struct ServerAuthMethods
        {
            /// <summary>
            /// Fallback used when no CustomAuthMethods entry matches the current SPID.
            /// </summary>
            public AllowedAuth DefaultAuthMethods;
            public List<SPIDAllowedAuth> CustomAuthMethods;

            [Serializable]
            public struct SPIDAllowedAuth
            {
                public string SPID;
                public AllowedAuth AllowedAuthMethods;
            }
        }

        [Serializable]
        private struct WeChatKeysSettings
        {
            public string WeChatKeyStore;               //Google market & App store
            public string WeChatKeyEnterpriseDebug;     //Enterprise version
            public string WeChatKeyEnterpriseRelease;   //Enterprise version
        }
    }
}

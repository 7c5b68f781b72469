/*
 * Downloads the JSON resource manifest for the current content version and platform, unless a
 * manifest is already held in memory. When it is downloaded, the parsed manifest goes to
 * ResourcesManifestManager.ProcessLoadedManifest through OnProcessed.
 */
using Dramevio.Common.AppResourcesEditor.Model;
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ResourceManifestReceiver : ResourceJsonReceiver<AppResourcesManifest>
    {
        public ResourceManifestReceiver()
            : base(AppResourcesManifest.MANIFEST_FILENAME, ResolveUrl())
        {
            var manifest = ResourcesManifestManager.Manifest;
            if (manifest != null)
            {
                _isReceivingSkipped = true;
                Debug.Log("<color=blue>Manifest update not needed</color>");
                return;
            }

            AnalyticsService.ResourcesManifestRequest(new AnalyticsService.RequestResultTemplate());
            OnProcessed += ResourcesManifestManager.ProcessLoadedManifest;
        }

        private static string ResolveUrl()
        {
            var contentVersion = AppSettings.Instance.UserSettings.ContentVersion(AppSettings.Instance.Features[0].FeatureId);
            // Built as media host + media suffix + content version + "/" + platform +
            // "/manifest.json". The version is read once at construction, so a version stored
            // later does not change this URL.
            var res = App.Instance.ServerInfo.mediaHost + AppSettings.Instance.MEDIA_SUFIX + contentVersion + "/" + RuntimePlatformResolver.RuntimePlatform() + "/" + AppResourcesManifest.MANIFEST_FILENAME + ".json";
            return res;
        }
    }
}

/*
 * Downloads and caches lesson videos at the user's chosen quality. Each resource is named by the
 * video's file name plus the quality setting. The download URL is built from the video host, a
 * video prefix and a quality folder, and the downloaded bytes are stored as a file under
 * persistent data while being recorded in the local database. CreateVideoReceivers gathers the
 * video names for one lesson and returns one receiver per unique name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class VideoResourceReceiver : ResourceReceiver
    {
        private static readonly string _VIDEO_HIGH_QUALITY_SUFIX = "high/";
        private static readonly string _VIDEO_MEDIUM_QUALITY_SUFIX = "medium/";
        private static readonly string _VIDEO_LOW_QUALITY_SUFIX = "low/";

        /// <summary>
        /// Example: with quality Medium and "lesson/cat.mp4" the resource name is "catMedium" and
        /// the URL ends in "medium/lesson/cat.mp4".
        /// </summary>
        public VideoResourceReceiver(string videoUrl)
            : base(GetFileName(videoUrl) + AppSettings.Instance.UserSettings.VideoQuality,
                GetVideoWebUrl(videoUrl), ResourceType.Unsupported, null)
        {
            Debug.Log("VideoResourceReceiver " + videoUrl);
            Debug.Log("resourceName " + GetFileName(videoUrl) + AppSettings.Instance.UserSettings.VideoQuality);
            Debug.Log("VideoWebUrl " + GetVideoWebUrl(videoUrl));
        }

        public static string GetVideoWebUrl(string videoUrl)
        {
            var result = string.Empty;
            var qualitySubdir = ResolveVideoQualitySufix(AppSettings.Instance.UserSettings.VideoQuality);
            var strBuilder = new StringBuilder(4);
            // The parts are joined with no other separators, so any slash between the VIDEO_SUFIX
            // value and the quality folder must come from VIDEO_SUFIX itself.
            strBuilder.Append(UnitySingleton<App>.Instance.ServerInfo.videoHost);
            strBuilder.Append('/');
            strBuilder.Append(AppSettings.Instance.VIDEO_SUFIX);
            strBuilder.Append(qualitySubdir);
            strBuilder.Append(videoUrl);
            result = strBuilder.ToString();
            return result;
        }

        private static string ResolveVideoQualitySufix(AppSettings.VideoQualities quality)
        {
            var result = string.Empty;
            switch (quality)
            {
                case AppSettings.VideoQualities.High:
                    result = _VIDEO_HIGH_QUALITY_SUFIX;
                    break;
                case AppSettings.VideoQualities.Medium:
                    result = _VIDEO_MEDIUM_QUALITY_SUFIX;
                    break;
                case AppSettings.VideoQualities.Low:
                    result = _VIDEO_LOW_QUALITY_SUFIX;
                    break;
                // Any quality other than the three listed falls back to the high-quality folder.
                default:
                    result = _VIDEO_HIGH_QUALITY_SUFIX;
                    break;
            }

            return result;
        }

        protected override string GetWWWCachePath
        {
            get { return "file://" + FileCachePath; }
        }

        protected override void SaveToCache(byte[] response)
        {
            var dbResource = CreateResourceRecord(_descriptor.subversion);
            dbResource.Path = FileCachePath;
            GenerateNewFile(null, FileCachePath, response);
            LocalDbManager.AddOrUpdateResource(dbResource);
        }

        public string FileCachePath
        {
            get
            {
                return DramevioFileUtils.PersistentDataPath + AppSettings.Instance.MEDIA_SUFIX + "Videos/" +
                       GetRelativePath();
            }
        }

        private string GetRelativePath()
        {
            var result = string.Empty;
            if (string.IsNullOrEmpty(_descriptor.path))
            {
                return result;
            }

            // The lowercased enum name, e.g. "medium", matches the quality folders used in
            // download URLs.
            var qualitySubdir = AppSettings.Instance.UserSettings.VideoQuality.ToString().ToLower();

            // The +1 skips the leading slash, so "x/videos/medium/cat.mp4" yields
            // "medium/cat.mp4"; if the folder is absent, IndexOf gives -1, the start becomes 0 and
            // the whole path is kept.
            var startIndex = _descriptor.path.IndexOf("/" + qualitySubdir + "/", StringComparison.Ordinal) + 1;
            result = _descriptor.path.Substring(startIndex, _descriptor.path.Length - startIndex);
            return result;
        }

        public static string GetFileName(string videoUrl)
        {
            var fileName = Path.GetFileName(videoUrl);
            if (fileName.Contains("."))
            {
                // Only the last extension is removed: "clip.v2.mp4" becomes "clip.v2", and a name
                // without a dot is returned unchanged.
                fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
            }

            return fileName;
        }

        public static List<IReceiver> CreateVideoReceivers(string topicId, string lessonId)
        {
            var videoNames = new List<string>();

            var currentTopic = UnitySingleton<App>.Instance.MapModel.GetTopic(topicId);
            // The topic and lesson must exist in MapModel; the lesson's asset set supplies the
            // word ids whose non-empty titles become the video names.
            var currentLesson = currentTopic.Lessons.Find(item => item.Id == lessonId);

            var wordsIdSet = currentTopic.AssetSets[currentLesson.AssetSetId].wordIds;
            var words = UnitySingleton<App>.Instance.MapModel.WordsList;
            foreach (var wordId in wordsIdSet)
            {
                if (!string.IsNullOrEmpty(words[wordId].Title))
                    videoNames.Add(words[wordId].Title);
            }

            videoNames = ResourcesManifestManager.ExcludeDuplicateResources(videoNames);

            var jsonObj = new Dictionary<string, object>
            {
                {"topicId:", topicId},
                {"lessonId:", lessonId}
            };

            for (int i = 0; i < videoNames.Count; i++)
            {
                // The analytics payload lists the topic, the lesson and each deduplicated name
                // under keys "URL[0] :", "URL[1] :" and so on.
                jsonObj.Add("URL[" + i + "] :", videoNames[i]);
            }

            AnalyticsService.GetVideoForLessonId(new AnalyticsService.RequestResultTemplate(), jsonObj);

            return videoNames.Select(video => new VideoResourceReceiver(video)).Cast<IReceiver>().ToList();
        }
    }
}

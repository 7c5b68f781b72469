/*
 * Downloads one audio file from the media host plus a relative url, saves the raw bytes on disk at
 * the persistent data path plus the same url, and treats the resource as cached when that file
 * exists. Three static factories gather the WordSound and WordSuccessSound names (skipping empty
 * ones) for a whole topic, for one lesson's asset set, or for an explicit list of words. Each
 * factory removes duplicates, keeping first occurrences in order, and creates one receiver per
 * unique sound. The topic and lesson factories also report the resulting list to analytics.
 * CreateResource builds the resource from the descriptor's key and path, not from the HTTP body.
 */
using BestHTTP;

using Dramevio.Common.Resources;
using Dramevio.PreSchool.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class SoundResourceReceiver : ResourceReceiver
    {
        string _url;

        /// <summary>
        /// The download address is host + url, but only the relative url is kept, because the cache
        /// path is built from it alone; url "/a/b.mp3" is cached at PersistentDataPath +
        /// "/a/b.mp3".
        /// </summary>
        public SoundResourceReceiver(string name, string host, string url) : base(name, host + url, ResourceType.Audio)
        {
            _url = url;
        }

        public static List<IReceiver> CreateSoundsReceivers(string topicId)
        {
            List<string> audios = new List<string>();
            var words = App.Instance.MapModel.GetTopic(topicId).Words;
            var allWord = App.Instance.MapModel.WordsList;
            // Analytics
            Dictionary<string, object> analyticsParams = new Dictionary<string, object>
            {
                { "topicId:", topicId}
            };

            foreach (var word in words)
            {
                // Each word can add up to two sounds; null or empty names are skipped.
                if (!string.IsNullOrEmpty(allWord[word].WordSound))
                {
                    audios.Add(allWord[word].WordSound);
                }
                if (!string.IsNullOrEmpty(allWord[word].WordSuccessSound))
                {
                    audios.Add(allWord[word].WordSuccessSound);
                }
            }

            // Words can share a sound, so duplicates are removed here before one receiver is
            // created per name.
            audios = ResourcesManifestManager.ExcludeDuplicateResources(audios);

            // Analytics
            for (int index = 0; index < audios.Count; index++)
            {
                // Keys are "URL[0] :", "URL[1] :" and so on, which stay unique because the index
                // increases each time.
                analyticsParams.Add("URL[" + index + "] :", audios[index]);
            }
            AnalyticsService.GetSoundsForTopicId(new AnalyticsService.RequestResultTemplate(), analyticsParams);

            // The same sound string serves as the receiver's name and as its relative url on the
            // media host.
            return audios.Select(sound => { return new SoundResourceReceiver(sound, App.Instance.ServerInfo.mediaHost, sound); })
                .Cast<IReceiver>().ToList();
        }

        public static List<IReceiver> CreateSoundsReceivers(string topicId, string lessonId)
        {
            List<string> audios = new List<string>();
            var topicData = App.Instance.MapModel.GetTopic(topicId);
            // Find returns null when the topic has no lesson with this id, and the next line then
            // dereferences it, so the lesson must exist in the topic.
            var lessonData = topicData.Lessons.Find(item => item.Id == lessonId);
            // Only words from the lesson's asset set are used, not every word in the topic.
            var words = topicData.AssetSets[lessonData.AssetSetId].wordIds;
            var allWord = App.Instance.MapModel.WordsList;
            // Analytics
            Dictionary<string, object> analyticsParams = new Dictionary<string, object>
            {
                { "topicId:", topicId},
                { "lessonId:", lessonId}
            };

            foreach (var word in words)
            {
                if (!string.IsNullOrEmpty(allWord[word].WordSound))
                {
                    audios.Add(allWord[word].WordSound);
                }
                if (!string.IsNullOrEmpty(allWord[word].WordSuccessSound))
                {
                    audios.Add(allWord[word].WordSuccessSound);
                }
            }

            audios = ResourcesManifestManager.ExcludeDuplicateResources(audios);

            // Analytics
            for (int index = 0; index < audios.Count; index++)
            {
                analyticsParams.Add("URL[" + index + "] :", audios[index]);
            }
            AnalyticsService.GetSoundsForLessonId(new AnalyticsService.RequestResultTemplate(), analyticsParams);

            return audios.Select(sound => { return new SoundResourceReceiver(sound, App.Instance.ServerInfo.mediaHost, sound); })
                .Cast<IReceiver>().ToList();
        }

        /// <summary>
        /// The same gathering for an explicit word list, with no analytics report.
        /// </summary>
        public static List<IReceiver> CreateSoundsReceivers(string[] words)
        {
            List<string> audios = new List<string>();
            var allWord = App.Instance.MapModel.WordsList;

            foreach (var word in words)
            {
                if (!string.IsNullOrEmpty(allWord[word].WordSound))
                {
                    audios.Add(allWord[word].WordSound);
                }
                if (!string.IsNullOrEmpty(allWord[word].WordSuccessSound))
                {
                    audios.Add(allWord[word].WordSuccessSound);
                }
            }

            audios = ResourcesManifestManager.ExcludeDuplicateResources(audios);

            return audios.Select(sound => { return new SoundResourceReceiver(sound, App.Instance.ServerInfo.mediaHost, sound); })
                .Cast<IReceiver>().ToList();
        }

        protected override string GetWWWCachePath
        {
            get { return "file://" + FileCachePath; }
        }

        public override bool IsCached
        {
            // Cached means only that the file exists; its contents are not checked.
            get { return File.Exists(FileCachePath); }
        }

        public string FileCachePath
        {
            get { return DramevioFileUtils.PersistentDataPath + _url; }
        }

        protected override Resource CreateResource(HTTPResponse response)
        {
            // The response body is not read; the resource is made from the descriptor's key and
            // path.
            return Resource.CreateResource(_descriptor.key, _descriptor.path);
        }

        protected override void SaveToCache(byte[] response)
        {
            // Writes the raw downloaded bytes to FileCachePath.
            GenerateNewFile(null, FileCachePath, response);
        }
    }
}

/*
 * Checks and fills the local cache for map packages. IsPackagePreloaded counts a package as ready
 * only when every lesson resource exists in StreamingAssets or has a local DB record with an
 * existing file; an empty package counts as ready. StartPreloading shows the loading screen,
 * collects topic ids from all packages and runs Download through CoroutinesManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dramevio;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Resources;
using Dramevio.PreSchool.Model;

public class PackagePreloader
{
    public static bool IsPackagePreloaded(string packageId)
    {
        MapPackageModel selectedMapModel = App.Instance.MapModel.GetPackage(packageId);

        List<ResourceDescriptor> allResources = new List<ResourceDescriptor>();
        foreach (MapTopicModel mapTopicModel in selectedMapModel.TopicsList)
        {
            foreach (TopicLesson lesson in mapTopicModel.Lessons)
            {
                allResources.AddRange(ResourcesManifestManager.GetResourcesForLesson(lesson.AssetSetId, lesson.IntMode));
            }
        }

        foreach (ResourceDescriptor resourceDescriptor in allResources)
        {
            // A bundled file needs no DB record; the first resource missing from both places ends
            // the check with false.
            if (DramevioFileUtils.FileExistsInStreamingAssets(resourceDescriptor.path))
                continue;

            DbTableModelResources resource = LocalDbManager.GetResource(resourceDescriptor.key);
            if (resource == null || !File.Exists(resource.Path))
                return false;
        }
        return true;
    }

    public void StartPreloading(List<string> packageList, Action OnPreloadFinish)
    {
        App.Instance.WindowManager.CurrentLoadingScreen.Show();

        List<string> topics = new List<string>();

        foreach(string packageId in packageList)
        {
            List<MapTopicModel> topicsInPackage = App.Instance.MapModel.GetPackage(packageId).TopicsList;

            foreach (MapTopicModel selectedTopicModel in topicsInPackage)
            {
                topics.Add(selectedTopicModel.Id);
            }
        }

        // Duplicate topics shared by packages are kept and loaded again.
        CoroutinesManager.Instance.StartCoroutine(Download(topics, OnPreloadFinish));
    }

    private IEnumerator Download(List<string> topics, Action OnFinish)
    {
        // Each topic counts one step per lesson plus one for its sounds. Topics with 3 and 4
        // lessons give 9 steps, each passed 1/9 as its progress share.
        int downloadStepsCount = 0;

        foreach (string id in topics)
        {
            // + sound for lesson
            downloadStepsCount += (App.Instance.MapModel.GetTopic(id).Lessons.Count + 1);
        }

        foreach (string topicId in topics)
        {
            foreach (TopicLesson lesson in App.Instance.MapModel.GetTopic(topicId).Lessons)
            {
                List<ResourceDescriptor> resourcesList = ResourcesManifestManager.GetResourcesForLesson(lesson.AssetSetId, lesson.IntMode);
                List<IReceiver> recievers = ResourceReceiver.CreateResourceRecievers(resourcesList);

                // Lessons load one after another, each awaited before its resources are
                // unregistered.
                yield return
                    CoroutinesManager.Instance.StartCoroutine(
                        AppDataProvider.Load(recievers, (1f / downloadStepsCount), DataLoadingType.CASH, sucess => AnalyticsService.GetResourcesForLesson(new AnalyticsService.RequestResultTemplate(sucess))));

                // Unregister any resources loaded for this lesson and remove them from memory
                ResourceManager.Instance.UnregisterAll();
            }

            // Unregister sounds loaded for this topic and remove them from memory
            yield return
                CoroutinesManager.Instance.StartCoroutine(
                    AppDataProvider.Load(SoundResourceReceiver.CreateSoundsReceivers(topicId), (1f / downloadStepsCount), DataLoadingType.CASH, sucess => AnalyticsService.GetSoundsForTopicId(new AnalyticsService.RequestResultTemplate(sucess))));
            ResourceManager.Instance.UnregisterAll();
        }

        // The callback runs before the loading screen is hidden.
        if (OnFinish != null)
            OnFinish.Invoke();

        App.Instance.WindowManager.CurrentLoadingScreen.Hide();
    }
}

/*
 * Merges a progress response into a saved one in place. A null new response changes nothing. Each
 * new package is added or updated, while packages and lessons found only in the saved data are
 * kept.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Remote;

public static class LearningProgressManager {

    public static void UpdateProgress(LearningProgressResponse savedProgress, LearningProgressResponse newProgress) {
        if (newProgress == null) {
            return;
        }

        // Null dictionaries are replaced with empty ones so the merge loop can run on both sides.
        if (savedProgress.learningProgress == null) {
            savedProgress.learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>();
        }

        if (newProgress.learningProgress == null) {
            newProgress.learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>();
        }

        foreach (KeyValuePair<string, LearningProgressResponse.PackageProgress> newPair in newProgress.learningProgress) {
            LearningProgressResponse.PackageProgress saved = null;
            savedProgress.learningProgress.TryGetValue(newPair.Key, out saved);
            if (saved == null) {
                saved = new LearningProgressResponse.PackageProgress();
                savedProgress.learningProgress.Add(newPair.Key, saved);
            }

            // Start time and points are overwritten, but lessons are merged per key, with new
            // values replacing old ones.
            saved.startTimestamp = newPair.Value.startTimestamp;
            saved.points = newPair.Value.points;
            foreach (KeyValuePair<string, string> pair in newPair.Value.lessons) {
                if (saved.lessons.ContainsKey(pair.Key)) {
                    saved.lessons[pair.Key] = pair.Value;
                }
                else {
                    saved.lessons.Add(pair.Key, pair.Value);
                }
            }
        }
        // Timestamps always take the new response's values.
        savedProgress.learningProgressTimestamp = newProgress.learningProgressTimestamp;
        savedProgress.serverTime = newProgress.serverTime;
    }
}

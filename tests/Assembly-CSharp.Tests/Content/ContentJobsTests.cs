// B5, B6, B9-B15 through the program: the start builds the map model from the server's content; a lesson's resources
// download into the cache and come back from it; a posted result comes back through the look-ups; share, TP, vocabulary, preload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dramevio;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.Model;
using Dramevio.PreSchool.Network;
using UnityEngine;
using Xunit;

public class ContentJobsTests
{
	private static MapModel Start(GameFixture game, string userId = null)
	{
		AppSettings.Instance.SPID = "1001";
		AppSettings.Instance.AuthSettings.UserID = userId;
		game.Player.Open("LoadMainMenuScene");
		for (int i = 0; i < 400 && (UnitySingleton<App>.Instance.MapModel == null || UnitySingleton<App>.Instance.MapModel.GetPackagesCount == 0); i++)
			game.Do("wait 0.05");
		return UnitySingleton<App>.Instance.MapModel;
	}

	private static bool Load(GameFixture game, params IReceiver[] receivers)
	{
		bool? done = null;
		CoroutinesManager.Instance.StartCoroutine(AppDataProvider.Load(receivers.ToList(), DataLoadingType.InitialLoad, ok => done = ok));
		for (int i = 0; i < 200 && done == null; i++)
			game.Do("wait 0.05");
		return done == true;
	}

	private static void OpenLesson(GameFixture game, string lessonId)
	{
		NavigationService.Navigate(LessonScene.SceneName, new LessonScene.LessonSceneContext { LessonId = lessonId, TopicId = "2001" });
		game.Do("wait 3");
	}

	[Fact]
	public void TheStartBuildsTheMapFromTheServersContentAndTheTopicLoadAddsItsLessons()
	{
		using (var game = new GameFixture())
		{
			MapModel model = Start(game);

			Assert.Equal(new[] { "2001", "2002", "2005" }, model.GetPackage("101").TopicsList.Select(t => t.Id));
			Assert.True(model.GetTopic("2001").IsOwned);
			Assert.False(model.GetTopic("2002").IsOwned);
			Assert.True(Load(game, new TopicReceiver(new List<string> { "2001" })));
			TopicLesson lesson = model.GetLesson("30001");
			Assert.Equal("flashcards", lesson.IntMode);
			Assert.Equal(new[] { "40001", "40002", "40003" }, model.GetWordsForLesson("30001"));
		}
	}

	[Fact]
	public void ALessonsResourcesDownloadIntoTheCacheAndASecondLoadTakesThemFromIt()
	{
		using (var game = new GameFixture())
		{
			Start(game);
			Load(game, new TopicReceiver(new List<string> { "2001" }));
			OpenLesson(game, "30001");
			string file = LocalDbManager.GetResource("lessons/flashcards/flashcards_ui.prefab").Path;
			DateTime written = File.GetLastWriteTimeUtc(file);
			Assert.Equal("cat", UnitySingleton<App>.Instance.MapModel.WordsList["40001"].Title);
			Assert.NotNull(ResourceManager.Instance.GetResourceValue<AudioClip>("/lessonData/words/audios/cat.mp3"));

			ResourceManager.Instance.UnregisterAll();
			OpenLesson(game, "30001");

			Assert.Equal(written, File.GetLastWriteTimeUtc(file));
			Assert.NotNull(ResourceManager.Instance.GetResourceValue<AudioClip>("/lessonData/words/audios/cat.mp3"));
		}
	}

	[Fact]
	public void APostedResultComesBackThroughTheLookUpsAndIsShared()
	{
		using (var game = new GameFixture())
		{
			MapModel model = Start(game, "7" + DateTime.UtcNow.Ticks % 100000);
			Load(game, new TopicReceiver(new List<string> { "2001" }));
			Load(game, new WordsReceiver(model.GetWordsForLesson("30002")));
			var attempts = new List<AttemptData> { new AttemptData("40001", "cat", 90, DorneRen.ASRResult.EXCELLENT), new AttemptData("40002", "dog", 80, DorneRen.ASRResult.GOOD) };
			var result = new LessonResult(1, 2, 1f, 20, 18, AppSettings.ASRDifficulty.Easy, attempts);
			Assert.True(Load(game, new DramevioLessonResultReceiver("2001", new[] { new DramevioLessonResultReceiver.LessonResultReceiverData(result, "30002", "lesson_word_object_click") })));

			Assert.True(Load(game, new LearningProgressReceiver(), new LessonOutroExistResultsReceiver("2001")));
			Assert.True(model.GetLesson("30002").isOutroResultsExists);
			Assert.False(model.GetLesson("30001").isOutroResultsExists);

			var own = new GetLessonResultRequest(new Dictionary<string, string> { { "30002", "0" } });
			var top = new GetTopLessonResultRequest("30002");
			SyncRequestHost host = SyncRequestHost.MergeOrCreate(UnitySingleton<App>.Instance.ServerInfo.apiHost, AppSettings.Instance.AuthSettings.UserID, "1001", 1, 1, own, top);
			host.Execute();
			for (int i = 0; i < 100 && top.Result == null; i++)
				game.Do("wait 0.05");
			UserOutroJson outro = own.Result.lessonResults["30002"];
			Assert.Equal(2, outro.resultTeachables.Count);
			Assert.Contains(top.Result.lessonTopResults, r => r.own && r.points == 18);

			var share = new ShareReportReceiver(outro);
			Assert.True(Load(game, share));
			Assert.False(string.IsNullOrEmpty(share.Responce.shareSessionId));
		}
	}

	[Fact]
	public void APackagePreloadCachesEveryLessonAndItsSounds()
	{
		using (var game = new GameFixture())
		{
			MapModel model = Start(game);
			Load(game, new TopicReceiver(new List<string> { "2003" }));
			Load(game, new WordsReceiver(model.GetTopic("2003").Words));
			Assert.Null(LocalDbManager.GetResource("lessons/match_pairs/cards.prefab"));

			bool finished = false;
			new PackagePreloader().StartPreloading(new List<string> { "102" }, () => finished = true);
			for (int i = 0; i < 200 && !finished; i++)
				game.Do("wait 0.05");

			Assert.True(finished);
			Assert.True(File.Exists(LocalDbManager.GetResource("lessons/match_pairs/cards.prefab").Path));
			Assert.True(File.Exists(DramevioFileUtils.PersistentDataPath + "/lessonData/words/audios/banana.mp3"));
		}
	}

	[Fact]
	public void TheTPVersionMarksAnOldUserAndTheVocabularyReachesTheModel()
	{
		using (var game = new GameFixture())
		{
			MapModel model = Start(game);
			AppSettings.Instance.UserProfile.IsOldUser = false;

			Assert.True(Load(game, new TPVersionReceiver(), new RepetitionVocabularyByFeatureReceiver(1)));

			Assert.True(AppSettings.Instance.UserProfile.IsOldUser);
			Assert.NotNull(model.RepetitionVocabularyResponse.repetitionVocabulary.features[1].words);
		}
	}
}

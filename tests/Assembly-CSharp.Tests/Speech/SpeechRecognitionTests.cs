// E8 speech recognition: the microphone records what Player's "say" plays, the speech server stand-in (qasarHost) scores it.
using System;
using System.IO;
using Dramevio.Core;
using Dramevio.PreSchool;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SpeechRecognitionTests
{
	[Fact]
	public void SpokenWordScoresAboveSilence()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			game.Do("say " + Voice(game));
			float spoken = Wait(game, Recognize());
			game.Do("say");
			float silent = Wait(game, Recognize());
			Assert.True(spoken >= 60, "spoken " + spoken);
			Assert.True(silent < 20, "silent " + silent);
		}
	}

	// E8 in a tap-and-repeat lesson: the tapped object's mic scores the spoken word above the silent one.
	[Fact]
	public void TapRepeatLessonScoresSpeechAboveSilence()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			NavigationService.Navigate("lesson_select_scene", new LessonSelectScene.LessonSelectSceneContext { TopicId = "2001" });
			game.Do("wait 4");
			NavigationService.Navigate("lesson_scene", new LessonScene.LessonSceneContext { LessonId = "30002", TopicId = "2001" });
			game.Do("wait 6");
			LessonTapRepeat lesson = UnityEngine.Object.FindObjectOfType<LessonTapRepeat>();
			game.Do("say " + Voice(game));
			game.Do("tap cat");
			game.Do("wait 10");
			game.Do("say");
			game.Do("tap dog");
			game.Do("wait 15");
			Assert.True(lesson.GetSuccessOnWord("40001"));
			Assert.False(lesson.GetSuccessOnWord("40002"));
		}
	}

	[Fact]
	public void ServerFailureOffersRetryThatScores()
	{
		using (GameFixture game = new GameFixture())
		{
			AccountFlow.StartMainMenu(game, "1001");
			string host = App.Instance.AudioRecognitionManager.QasarHost;
			App.Instance.AudioRecognitionManager.SetQasarHost("");
			game.Do("say " + Voice(game));
			WaitAudioRecognition waiter = Recognize();
			game.Do("wait 3");
			Dialog dialog = App.Instance.WindowManager.WindowDialog;
			Assert.True(dialog.gameObject.activeInHierarchy);
			Assert.True(waiter.MoveNext());

			App.Instance.AudioRecognitionManager.SetQasarHost(host);
			dialog.LeftButtonAction();
			Assert.True(Wait(game, waiter) >= 60);
		}
	}

	static WaitAudioRecognition Recognize()
	{
		GameObject go = new GameObject("mic");
		Mic mic = go.AddComponent<Mic>();
		Host.FillBlankReferences(go);
		return new WaitAudioRecognition(mic, "apple", true);
	}

	static float Wait(GameFixture game, WaitAudioRecognition waiter)
	{
		for (int i = 0; i < 300 && waiter.MoveNext(); i++)
			game.Do("wait 0.1");
		Assert.False(waiter.MoveNext());
		Assert.False(waiter.MicrophoneRecordError);
		return waiter.Current;
	}

	// 0.6 s of a voiced sound (a 180 Hz tone with overtones), then silence.
	internal static string Voice(GameFixture game)
	{
		string path = Path.Combine(game.DataFolder, "voice.wav");
		const int rate = 16000;
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			int n = rate;
			w.Write("RIFF".ToCharArray());
			w.Write(36 + n * 2);
			w.Write("WAVEfmt ".ToCharArray());
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(rate);
			w.Write(rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write("data".ToCharArray());
			w.Write(n * 2);
			for (int i = 0; i < n; i++)
			{
				double t = (double)i / rate;
				w.Write((short)(t < 0.6 ? 8000 * (Math.Sin(2 * Math.PI * 180 * t) + 0.5 * Math.Sin(2 * Math.PI * 360 * t)) : 0));
			}
		}
		return path;
	}
}

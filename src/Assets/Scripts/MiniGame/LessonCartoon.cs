/*
 * Plays a lesson video with progressively coloured subtitles and credits the whole lesson without
 * any player input. PrepareObjects stops background music and creates the subtitle text under the
 * scene canvas along with the video controller. MainCoroutine credits every lesson object, then
 * waits for LoadAndPlayVideo, which returns when the video ends or the player picks Exit after a
 * playback error.
 */
using UnityEngine;
using Dramevio.PreSchool;

/* Logic for cartoon lesson with pet  */
public class LessonCartoon : LessonMiniGame
{
	private VideoPlaybackController _controller;

	private const string MINIGAME_ROOT_PREFAB_PATH = "MiniGames/cartoon_root";
	private const string MINIGAME_SUBS_PREFAB_PATH = "MiniGames/cartoon_subtitles";
	private UnityEngine.UI.Text _subtitles;

	public override bool ShowTablet
	{
		get { return false; }
	}

	public override bool WinOnCancel
	{
		get { return true; }
	}

	public override LeftButtonPanel.State UIState
	{
		get { return LeftButtonPanel.State.ONLY_BACK; }
	}

	public override string IntMode
	{
		get
		{
			// Words and phrases share one mode string; any other content type throws when the mode
			// is read.
			switch (_lessonContentType)
			{
				case LessonContentType.Words:
					return "cartoon_int_mode";
				case LessonContentType.Phrases:
					return "cartoon_int_mode";
				default:
					throw new System.NotImplementedException("int mode not implemented");
			}
		}
	}

	protected override void PrepareObjects()
	{
		base.PrepareObjects();
		MusicPlaylistManager.StopPlaylist();

		var subsRes = Resources.Load<GameObject>(MINIGAME_SUBS_PREFAB_PATH);
		var subsInst = Object.Instantiate(subsRes);
		// With worldPositionStays false, the prefab keeps its local layout relative to the canvas.
		subsInst.transform.SetParent(Dramevio.Core.Scene.Instance.Canvas.transform, false);

		_subtitles = subsInst.GetComponentInChildren<UnityEngine.UI.Text>();

		var controlerRes = Resources.Load<GameObject>(MINIGAME_ROOT_PREFAB_PATH);
		var controlerInst = Object.Instantiate(controlerRes);
		_controller = controlerInst.GetComponentInChildren<VideoPlaybackController>();
	}

	protected override System.Collections.IEnumerator MainCoroutine()
	{
		bool val = true;
		LocalUIObjects.Instance.Tablet.MoveUp();
		var unDoneObj = UnDoneUniqueObjects[0];
		// The first unfinished object's Title is used as the video URL and its Subtitles as the
		// subtitle key.
		var url = unDoneObj.Title;
		var sub = unDoneObj.Subtitles;
		unDoneObj.Success = true;
		SetSuccessOnWord(unDoneObj.WordID, GetSuccessOnWord(unDoneObj.WordID) | val);
		unDoneObj.Attepts += 1;
		StartCoroutine(ApplyDoneObjectBhv(unDoneObj, 0.0f, true, true));

		_controller.Init(url, sub, _subtitles);

		// Each object gets one star, max points and a score of 100 before playback, so the result
		// does not depend on the video finishing.
		for (int iw = 0; iw < _objects.Length; iw++)
		{
			SetSuccessOnWord(_objects[iw].WordID, true);
			_objects[iw].BestStars = 1;
			_objects[iw].BestPoints = MaxPointsPerWord;
			var asrResult = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
			_attemptData.Add(new AttemptData(_objects[iw].WordID, _objects[iw].ASRGrammar, 100, asrResult));
		}

		yield return _controller.LoadAndPlayVideo();
	}

	protected override void LocalClear()
	{
		base.LocalClear();
		Object.Destroy(_controller.gameObject);
		Object.Destroy(_subtitles.gameObject);
	}
}

// D6: the star a passed cartoon's replay costs, when the server refuses it; a class of its own, as the error dialog it shows is one program run's.
using Dramevio.PreSchool;
using Dramevio.PreSchool.Network;
using UnityEngine;
using Xunit;

public class ReplayStarTests
{
	// D6: a passed cartoon's replay costs a star; one the server no longer holds (spent on another device) is refused, and after
	// the error dialog's Exit lesson select takes input again.
	[Fact]
	public void RefusedReplayStarLeavesLessonSelectUsable()
	{
		using (GameFixture game = new GameFixture())
		{
			MediaLessonTests.OpenLesson(game, "30012");
			MediaLessonTests.WaitForLessonSelect(game, 20);
			Assert.True(LessonSelectTests.Receive(new WalletBalanceReceiver()));
			Assert.True(LessonSelectTests.Receive(new WalletWithdrawReceiver(-Wallet.Instance.Stars)));
			Wallet.Instance.SetBalance(1);
			game.Do("tap lesson_2");
			game.Do("wait 2");
			game.Do("click RightButton");
			game.Do("wait 1");

			LessonSelectSceneBehaviourOld lessonSelect = Object.FindObjectOfType<LessonSelectSceneBehaviourOld>();
			Assert.True(lessonSelect.enabled);
			Assert.False(lessonSelect.GetComponentInChildren<LessonSelectCameraController>().InputLocked);
		}
	}
}

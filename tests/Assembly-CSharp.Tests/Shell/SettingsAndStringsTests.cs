// A: the settings that decide the start (region kept, user forgotten) and the string tables' rules.
using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Xunit;

public class SettingsAndStringsTests
{
	[Fact]
	public void ClearForgetsTheUserButKeepsTheRegion()
	{
		using (new GameFixture())
		{
			AppSettings.Instance.SPID = "1001";
			AppSettings.Instance.Region = AppSettings.Regions.China;
			AppSettings.Instance.AuthSettings.UserID = "42";
			AppSettings.Instance.UserProfile.NickName = "Kim";
			AppSettings.Instance.Save();

			AppSettings.Instance.Clear();

			Assert.Equal("1001", AppSettings.Instance.SPID);
			Assert.Equal(AppSettings.Regions.China, AppSettings.Instance.Region);
			Assert.False(AppSettings.Instance.AuthSettings.IsUserReady);
			Assert.Null(AppSettings.Instance.UserProfile.NickName);
		}
	}

	[Fact]
	public void StringsMergeOrReplaceAndFallBackToTheKey()
	{
		using (new GameFixture())
		{
			LocalizationManager strings = LocalizationManager.Instance;
			strings.UpdateDictionary("en_US", "talkingPetsUI", new Dictionary<string, string> { { "ok", "OK" }, { "cancel", "Cancel" } }, true);
			strings.UpdateDictionary("en_US", "talkingPetsUI", new Dictionary<string, string> { { "ok", "Okay" } }, false);
			strings.UpdateCurrentSet("en_US", new List<string> { "talkingPetsUI" }, false);

			Assert.Equal("Okay", LocalizationManager.GetString("talkingPetsUI", "ok"));
			Assert.Equal("Cancel", LocalizationManager.GetString("cancel"));
			Assert.Equal("retry", LocalizationManager.GetString("talkingPetsUI", "retry"));

			strings.UpdateDictionary("en_US", "talkingPetsUI", new Dictionary<string, string> { { "ok", "OK!" } }, true);
			Assert.Equal("cancel", LocalizationManager.GetString("talkingPetsUI", "cancel"));
		}
	}
}

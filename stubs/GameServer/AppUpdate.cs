// Stand-in for the game's backend: the app update file that the app-version answer offers (content "appUpdate.url").
namespace GameServer
{
	public static class AppUpdate
	{
		public static Reply Handle(Content content, string path)
		{
			var url = Content.Str(content.Root["appUpdate"], "url");
			return url.Length > 0 && path.TrimStart('/') == url.TrimStart('/') ? Media.Placeholder(path) : null;
		}
	}
}

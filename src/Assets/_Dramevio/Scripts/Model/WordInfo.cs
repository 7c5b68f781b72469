namespace Dramevio.PreSchool.Model
{
	public class WordInfo
	{
		public WordType WordType;
		public string Title;
		public string ASRGrammar;
		public long timestamp;
		public string Image;
		public string Subtitles;
		public string WordSound;
		public string WordSuccessSound;
	}
}

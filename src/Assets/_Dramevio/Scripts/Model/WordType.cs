namespace Dramevio.PreSchool
{
	public enum WordType
	{
		Noun,
		Verb,
		Adjective,
		Preposition,
		Phrase,
		Number,
		Letter
	}
}

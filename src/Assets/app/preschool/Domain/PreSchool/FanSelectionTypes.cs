/*
 * Enumerates the five categories a fan selection chooses between.
 */
namespace Dramevio.PreSchool
{
    public enum FanSelectionTypes
    {
        Alphabet,
        Fox,
        Games,
        Dancing,
        Jingles
    }
}

namespace Dramevio.PreSchool.Api
{
    public class Lesson
    {
        /// <summary>Values of the lessons' "difficulty" field in the content.</summary>
        public enum LessonDifficulty
        {
            EASY = 1,
            MIDDLE = 2,
            HARD = 3
        }
    }
}

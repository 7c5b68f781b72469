namespace Dramevio.PreSchool
{
    /// <summary>Scoring parameters of a lesson (from the map model's TopicLesson).</summary>
    public class LessonParams
    {
        public string ID;
        public string intMode;
        public string IntModeDescription;
        public int pointsPerWord;
        public int[] cutoffScores;
    }
}

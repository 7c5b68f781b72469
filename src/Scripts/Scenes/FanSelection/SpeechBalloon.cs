/*
 * Holds only an enum of balloon placement styles: world-space or zoomed, left or right.
 */
namespace Dramevio.PreSchool
{
    public class SpeechBalloon
    {
        public enum Style
        {
            WorldSpaceLeft,
            WorldSpaceRight,
            ZoomLeft,
            ZoomRight,
            ZoomLeftTop,
            ZoomRightTop
        }
    }
}

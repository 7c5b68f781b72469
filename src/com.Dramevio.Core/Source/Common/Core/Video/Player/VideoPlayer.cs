namespace Dramevio.Core.Video
{
    public class VideoPlayer : UnitySingleton<VideoPlayer>
    {
        public enum State
        {
            Idle,
            Playing
        }

        public State CurrentState { get; private set; }

        public void Stop(bool invokeStopCallback)
        {
            CurrentState = State.Idle;
        }
    }
}

/*
 * Waits a fixed number of seconds of real time, measured from construction or the last Reset.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// waits for <timeInSeconds> in seconds
    /// </summary>
    public class WaitTime : BaseInstruction
    {
        private readonly float _time;
        private float _startTime;

        public WaitTime(float time)
        {
            _startTime = Time.realtimeSinceStartup;
            _time = time;
        }

        public override bool MoveNext()
        {
            // Strictly greater: with time 2 started at 10, MoveNext returns true until real time
            // passes 12; realtimeSinceStartup ignores Time.timeScale.
            IsDone = _startTime + _time < Time.realtimeSinceStartup;
            return !IsDone;
        }

        public override void Reset()
        {
            _startTime = Time.realtimeSinceStartup;
        }
    }
}

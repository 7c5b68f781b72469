/*
 * Waits until a TriggerTransmitter reports a collider whose name equals the target name exactly.
 */
using System;

namespace Dramevio.PreSchool
{
    public class WaitForTriggerEnter : BaseInstruction
    {
        private TriggerTransmitter _transmitter;
        private string _targetName;

        public WaitForTriggerEnter(TriggerTransmitter transmitter, string targetName)
        {
            _transmitter = transmitter;
            _targetName = targetName;
            _transmitter.OnTriggered += TriggerEnter;
        }

        private void TriggerEnter(string otherColliderName)
        {
            if (otherColliderName == _targetName)
                IsDone = true;
        }

        public override bool MoveNext()
        {
            return !IsDone;
        }

        public override void Reset()
        {
            // Drops the transmitter and target name but leaves IsDone and the trigger subscription
            // as they are.
            _transmitter = null;
            _targetName = String.Empty;
        }
    }
}

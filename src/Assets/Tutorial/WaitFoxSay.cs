/*
 * Makes the fox speak and waits for its completion callback. The public constructor takes the next
 * phrase from the enumerator stored under the key. CreateStateDependent instead hands the key to
 * SayStateDependentPhrase.
 */
using Preschool.Utils.EndlessEnumerator;

namespace Dramevio.PreSchool
{
    public class WaitFoxSay : BaseInstruction
    {
        private bool _isDone;

        protected WaitFoxSay()
        {
        }

        public WaitFoxSay(string phraseKey)
        {
            EndlessEnumerator<FoxPhrasesDictionary.Phrase> phraseEnumerator = FoxPhrasesDictionary.Instance[phraseKey];
            FoxController.Instance.SayPhrase(phraseEnumerator.GetNext(), Done);
        }

        public static WaitFoxSay CreateStateDependent(string phraseKey)
        {
            // The protected constructor starts nothing, so Done can be handed to the fox before
            // the instance is returned.
            WaitFoxSay waitFoxSay = new WaitFoxSay();
            FoxController.Instance.SayStateDependentPhrase(phraseKey, waitFoxSay.Done);

            return waitFoxSay;
        }

        void Done()
        {
            _isDone = true;
        }

        public override bool MoveNext()
        {
            return !_isDone;
        }

        public override void Reset()
        {
            _isDone = false;
        }
    }
}

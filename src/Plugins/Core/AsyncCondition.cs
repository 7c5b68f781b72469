/*
 * Runs a one-shot condition as a coroutine: it waits out an optional delay, then polls an optional
 * predicate once per frame, then sets State to Completed and raises OnComplete. Create starts the
 * coroutine at once through CoroutinesManager, while After builds a follower that starts when this
 * one completes. Halt and Skip change State, which the coroutine rechecks after each yield to stop
 * early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.Core
{
    public sealed class AsyncCondition
    {
        public enum CompletionState
        {
            Initialized,
            Completed,
            Halted
        }

        private readonly Func<bool> _predicate;
        private readonly float _delay;
        private readonly List<AsyncCondition> _afterConditions;
        /// <summary>
        /// Elapsed seconds summed across frames; with a delay of 0.5 and 0.2-second frames it
        /// reaches 0.2, 0.4, then 0.6, and the loop exits after the third yield.
        /// </summary>
        private float _initial;

        private AsyncCondition(Func<bool> predicate, Action onComplete, float delay)
        {
            _initial = 0;
            _delay = delay;
            _predicate = predicate;
            _afterConditions = new List<AsyncCondition>();
            OnComplete += onComplete;
            State = CompletionState.Initialized;
        }

        //Factory methods
        public static AsyncCondition Create(Func<bool> predicate, Action onComplete = null, float delay = 0f)
        {
            var cond = new AsyncCondition(predicate, onComplete, delay);
            CoroutinesManager.Async(cond.Await());
            return cond;
        }

        public static AsyncCondition Await(float amount, Action onComplete)
        {
            // With no predicate, only the delay gates completion.
            return Create(null, onComplete, amount);
        }

        public event Action OnComplete;
        public CompletionState State { get; private set; }

        public AsyncCondition After(Func<bool> predicate, Action onComplete, float delay = 0f)
        {
            var future = new AsyncCondition(predicate, onComplete, delay);
            // OnComplete will not fire again once completed, so the follower starts now; it is not
            // added to _afterConditions, so later Halt or Skip here will not reach it.
            if (State == CompletionState.Completed)
            {
                CoroutinesManager.Async(future.Await());
            }
            else
            {
                OnComplete += () => { CoroutinesManager.Async(future.Await()); };
                _afterConditions.Add(future);
            }

            return future;
        }

        public void Halt()
        {
            if (State == CompletionState.Halted)
            {
                return;
            }

            State = CompletionState.Halted;
            // Cascades to followers registered before completion; a follower whose coroutine has
            // not started returns at once on its state guard.
            _afterConditions.ForEach(cond => cond.Halt());
        }

        public void Skip()
        {
            // On a finished condition, Skip passes down to followers, so repeated calls advance
            // the chain one level per call.
            if (State == CompletionState.Completed || State == CompletionState.Halted)
            {
                _afterConditions.ForEach(cond => cond.Skip());
                return;
            }

            State = CompletionState.Completed;
            if (OnComplete != null)
            {
                // This also starts followers queued by After; the running coroutine stops at its
                // next state check.
                OnComplete();
            }
        }

        private IEnumerator Await()
        {
            if (State != CompletionState.Initialized)
            {
                yield break;
            }

            if (_delay > 0f)
            {
                while (_initial <= _delay)
                {
                    _initial += Time.deltaTime;
                    yield return null;
                    // Without this check, a Halt or Skip during the wait would let the coroutine
                    // fire OnComplete a second time.
                    if (State == CompletionState.Completed || State == CompletionState.Halted)
                    {
                        yield break;
                    }
                }
            }

            if (_predicate != null)
            {
                while (!_predicate())
                {
                    yield return null;
                    if (State == CompletionState.Completed || State == CompletionState.Halted)
                    {
                        yield break;
                    }
                }
            }

            State = CompletionState.Completed;
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }
}

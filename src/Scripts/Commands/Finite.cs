/*
 * Base for components that report completion through OnFinish, passing themselves and an optional
 * Result; Result carries no data of its own.
 */
using System;
using UnityEngine;

namespace Preschool.Command
{
    public class Result
    {
    }

    public abstract class Finite : MonoBehaviour, IFinite
    {
        public event Action<Finite, Result> OnFinish;

        protected void Finish()
        {
            Finish(null);
        }

        protected void Finish(Result res)
        {
            if (OnFinish != null)
            {
                OnFinish(this, res);
            }
        }

        private void OnDestroy()
        {
            // Clearing the event and stopping coroutines on destroy keeps a destroyed command from
            // calling its listeners.
            OnFinish = null;
            StopAllCoroutines();
        }
    }
}

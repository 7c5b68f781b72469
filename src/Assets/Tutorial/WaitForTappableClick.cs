/*
 * Waits for the first tap on any of the given Tappables, unsubscribing from all of them on that
 * tap and then spawning the base class's particle; Current holds the tapped object.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    public class WaitForTappableClick : WaitForClick
    {
        private Tappable _current;

        private readonly IEnumerable<Tappable> _objects;

        public WaitForTappableClick(IEnumerable<Tappable> objects, bool playParticle = true) : base(playParticle)
        {
            _objects = objects;
            foreach (var obj in _objects)
            {
                obj.OnSubmitAction += ObjectWasTapped;
            }
        }

        protected override void ObjectWasTapped(Tappable tapped, Gesture gesture)
        {
            _current = tapped;
            foreach (var obj in _objects)
            {
                obj.OnSubmitAction -= ObjectWasTapped;
            }
            
            base.ObjectWasTapped(tapped, gesture);
        }

        public override bool MoveNext()
        {
            // MoveNext also keeps the base IsDone flag in step with Current.
            IsDone = _current != null;
            return !IsDone;
        }

        public override void Reset()
        {
            // Handlers removed on the first tap are not added back.
            _current = null;
        }

        public Tappable Current
        {
            get { return _current; }
        }
    }
}

/*
 * Waits for a tap on one of several InteractiveObjects and exposes which one in Current. Only
 * objects active at construction are subscribed. The first tap maps the Tappable back to its
 * InteractiveObject, unsubscribes all of them and then lets the base class spawn the particle.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.PreSchool
{
    public class WaitForObjectClick : WaitForClick
    {
        private InteractiveObject _current;


        private readonly IEnumerable<InteractiveObject> _objects;

        public WaitForObjectClick(IEnumerable<InteractiveObject> objects, bool playParticle = true) : base(playParticle)
        {
            _objects = objects;
            foreach(var obj in _objects)
            {
                if (obj.GameObject.activeSelf)
                    obj.TappableComponent.OnSubmitAction += ObjectWasTapped;
            }
        }

        /// <summary>
        /// Gets tapped object (from last move next call)
        /// </summary>
        public InteractiveObject Current
        {
            get { return _current; }
        }

        protected override void ObjectWasTapped(Tappable tapped, Gesture gesture)
        {
            var index = FindTappedObject(tapped);
            _current = index;
            foreach (var obj in _objects)
            {
                obj.TappableComponent.OnSubmitAction -= ObjectWasTapped;
            }

            base.ObjectWasTapped(tapped, gesture);
        }

        private InteractiveObject FindTappedObject(Tappable tappable)
        {
            // Matches by GameObject and yields null when the tapped object is not in the list;
            // MoveNext keeps waiting while Current is null.
            return _objects.FirstOrDefault(obj => obj.GameObject == tappable.gameObject);
        }

        public override bool MoveNext()
        {
            return _current == null;
        }

        public override void Reset()
        {
            // Clearing Current restarts the wait, but the tap handlers were already removed on the
            // first tap.
            _current = null;
        }
    }
}

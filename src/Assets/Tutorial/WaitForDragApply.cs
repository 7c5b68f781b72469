/*
 * Enables dragging on a set of Draggables and waits for the first one to be dropped, right or
 * wrong. The first drop ends the wait, records the draggable in Current and sets Success. It also
 * turns interaction off and removes the handlers on every object, so later drops are ignored.
 */
using System.Collections.Generic;

namespace Dramevio.PreSchool
{
    public class WaitForDragApply : BaseInstruction
    {
        private Draggable _current;

        public bool Success;

        private readonly IEnumerable<Draggable> _objects;

        public WaitForDragApply(IEnumerable<Draggable> objects)
        {
            _objects = objects;
            foreach (var obj in _objects)
            {
                obj.UserInteractionEnabled = true;
                obj.OnApply += Right;
                obj.OnWrong += Wrong;
            }
        }

        protected void Right(Draggable tool)
        {
            IsDone = true;
            _current = tool;
            UnSubscribe();
            Success = true;
        }
        protected void Wrong(Draggable tool)
        {
            IsDone = true;
            _current = tool;
            UnSubscribe();
            Success = false;
        }

        protected void UnSubscribe()
        {
            foreach (var obj in _objects)
            {
                obj.UserInteractionEnabled = false;
                obj.OnApply -= Right;
                obj.OnWrong -= Wrong;
            }
        }

        public override bool MoveNext()
        {
            return !IsDone;
        }

        /// <summary>
        /// Clears the result but neither re-enables nor resubscribes the objects.
        /// </summary>
        public override void Reset()
        {
            _current = null;
            IsDone = false;
        }

        public Draggable Current
        {
            get { return _current; }
        }
    }
}

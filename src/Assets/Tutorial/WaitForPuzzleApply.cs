/*
 * Waits for any of a set of Draggables to be dropped, recording which one, whether the drop was
 * right, and the zone it belongs in. Both outcomes end the wait and remove the handlers from every
 * draggable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WaitForPuzzleApply : BaseInstruction
    {
        private Draggable _current;

        public GameObject CorrectZone;

        public bool Success;
        private bool _done;

        private readonly IEnumerable<Draggable> _draggables;

        public WaitForPuzzleApply(IEnumerable<Draggable> draggables)
        {
            _draggables = draggables;
            foreach (var obj in _draggables)
            {
                obj.OnApply += Right;
                obj.OnWrong += Wrong;
            }
        }

        protected void Right(Draggable tool)
        {
            _done = true;
            _current = tool;
            CorrectZone = FindCorrectZone(tool);
            UnSubscribe();
            Success = true;
        }
        protected void Wrong(Draggable tool)
        {
            _done = true;
            _current = tool;
            // Set even on a wrong drop, so the caller can point to where the piece belongs.
            CorrectZone = FindCorrectZone(tool);
            UnSubscribe();
            Success = false;
        }

        private GameObject FindCorrectZone(Draggable tool)
        {
            // Looks for a draggable in the set whose DragApplyZone equals the tool's first apply
            // zone, so that zone must belong to some draggable here; if none matches, an error is
            // logged and CorrectZone becomes null.
            var opr = _draggables.FirstOrDefault(obj => obj.DragApplyZone == tool.GetFirstApplyZone());
            if (opr == null)
                Debug.LogError("Not Find Correct Zone");
            return opr == null ? null : opr.DragApplyZone;
        }

        protected void UnSubscribe()
        {
            foreach (var obj in _draggables)
            {
                obj.OnApply -= Right;
                obj.OnWrong -= Wrong;
            }
        }

        public override bool MoveNext()
        {
            return !_done;
        }

        public override void Reset()
        {
            _current = null;
            _done = false;
        }

        public Draggable Current
        {
            get { return _current; }
        }

    }
}

/*
 * Guides a drag-and-drop lesson. An animated finger points from the correct inventory tool to the
 * target object, and every other tool is locked. PrepareTutorial does all the work at once.
 * FinishTutorial and ClearTutorialElements both remove the finger and unlock the tools, but only
 * FinishTutorial also raises the shared static flag.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool;
using Dramevio.Core;
using Dramevio.PreSchool.Widget.Finger;

namespace Dramevio.PreSchool
{
	public class LessonTutorialStepDragDrop : LessonTutorialStep<LessonDragDrop>
    {
        [SerializeField]
        private System.Collections.Generic.List<InventoryTool> _tutorialDragObjects;
        private GameObject _tutorialHint;

        /// <summary>
        /// Static, so all instances share it and it outlives this component; it is set true when
        /// the tutorial finishes and nothing here resets it.
        /// </summary>
        public static bool MustShowDialogMicFinger { get; set; }

        public override IEnumerator PrepareTutorial()
        {
            PrepareTutorialSequence();
            yield break;
        }

        public override void FinishTutorial()
        {
            MustShowDialogMicFinger = true;

            DestroyDragHint();
            _finished = true;
        }

        private void CreateDragHint(InteractiveObject destination, RectTransform source)
        {
            _tutorialHint = LocalUIObjects.Instance.CreateWidget<DragFinger>().gameObject;
            // The finger animates from the tool's RectTransform toward the destination's
            // transform, using the scene canvas for the conversion.
            _tutorialHint.GetComponent<DragFingerAnimator>().Move(source, destination.GameObject.transform, Scene.Instance.Canvas);
        }

        private void DestroyDragHint()
        {
            if (_tutorialHint != null)
            {
                Destroy(_tutorialHint);
                _tutorialHint = null;
                // Unlocking depends on the hint still existing, so a second call, or a call after
                // ClearTutorialElements, does nothing.
                UnitySingleton<InventoryController>.Instance.UnlockAllTools();
            }
        }

        private void PrepareTutorialSequence()
        {
            // The tools are read from the scene's InventoryToolsContainer at prepare time,
            // replacing whatever list was serialized.
            _tutorialDragObjects = FindObjectOfType<InventoryToolsContainer>().Objects.ToList();
            var destinationObject = _owner.FindLessonObject(_tutorialObject);
            foreach (var draggedObject in _tutorialDragObjects)
            {
                // A tool matches when its drop zone is the target's GameObject. Matching tools get
                // the hint; all others stay locked until DestroyDragHint runs.
                if (draggedObject.DragApplyZone == destinationObject.GameObject)
                {
                    CreateDragHint(destinationObject, draggedObject.rectTransform());
                }
                else
                {
                    UnitySingleton<InventoryController>.Instance.LockTool(draggedObject);
                }
            }
        }

        public override void ClearTutorialElements()
        {
            base.ClearTutorialElements();
            DestroyDragHint();
        }
    }
}

/*
 * Moves road pieces, ramps, word sprites and the question box ahead of the racing cars. Each
 * SetNextQuest call moves the rearmost road piece to the next slot along x, which is
 * _nextPieceNumber times _pieceWidht, and places the ramps and quest box relative to it.
 * SetFinalPiece uses the same counter, so it lands right after the last question piece.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class RacingMovableEnvironment : MonoBehaviour
    {
        [SerializeField]
        private List<Animator> _props;
        [SerializeField]
        private List<MovablePiece> _environmentPieces;
        [SerializeField]
        private GameObject _tramplinsRoot;
        [SerializeField]
        private List<GameObject> _tramplins;
        [SerializeField]
        private GameObject _questBox;
        [SerializeField]
        private List<Transform> _questionSpriteHolders;
        [SerializeField]
        private Transform _finalPiece;

        [SerializeField] private float _pieceWidht = 60f;
        [SerializeField] private float _offsetBetweenCars = 5f;
        [SerializeField] private float _offsetBetweenTrampAndTrig = 4f;
        [SerializeField] private float _tramplinsOffset = 75f;

        private int _nextPieceNumber;

        public void SetNextQuest(int[] places, InteractiveObject newxWordSprite)
        {
            // Slots are spaced by _pieceWidht: the first call uses x 0, the next 60, then 120 with
            // the default width.
            GoToNextStage(_nextPieceNumber * _pieceWidht, places, newxWordSprite);
            _nextPieceNumber++;
        }

        public void ResetProps()
        {
            foreach (var x in _props)
            {
                x.SetTrigger("reset_props");
            }
        }

        public void SetFinalPiece()
        {
            // Uses the slot the next question would take, without advancing the counter.
            _finalPiece.localPosition = new Vector3(_nextPieceNumber * _pieceWidht, 0, 0);
        }

        public void GoToNextStage(float newX, int[] places, InteractiveObject nextWord)
        {
            // Finds the piece with the smallest x, the one furthest behind, and reuses it as the
            // new piece ahead.
            var currentPifece = _environmentPieces[0];
            foreach(var x in _environmentPieces)
            {
                if (x.transform.localPosition.x < currentPifece.transform.localPosition.x)
                {
                    currentPifece = x;
                }
            }
            currentPifece.transform.localPosition = new Vector3(newX, 0, 0);
            _tramplinsRoot.transform.localPosition = new Vector3(currentPifece.transform.localPosition.x + _tramplinsOffset, 0, 0);
            for(int i = 0; i < places.Length; i++)
            {
                // Each ramp is moved back by its car's distance from the leader; places {1, 0, 2}
                // with offset 5 give x -5, 0 and -10, and y and z are kept.
                _tramplins[i].transform.localPosition = new Vector3(-places[i] * _offsetBetweenCars,
                    _tramplins[i].transform.localPosition.y, _tramplins[i].transform.localPosition.z);
            }
            foreach(var x in _questionSpriteHolders)
            {
                RemoveTransformChildren(x);
                // Every holder gets its own active copy of the word object, reset to the holder's
                // local origin, with its first SpriteRenderer drawn at sorting order 1.
                var InteractiveOject = Instantiate(nextWord.GameObject).transform;
                InteractiveOject.SetParent(x);

                InteractiveOject.localPosition = Vector3.zero;
                InteractiveOject.localRotation = Quaternion.identity;
                InteractiveOject.localScale = Vector3.one;
                InteractiveOject.gameObject.SetActive(true);
                SpriteRenderer spriteRenderer =
                    InteractiveOject.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer)
                {
                    spriteRenderer.sortingOrder = 1;
                }
            }
            // The quest box follows ramp 1, the middle car's ramp, sitting
            // _offsetBetweenTrampAndTrig before it at height 1.5.
            _questBox.transform.localPosition = new Vector3(_tramplins[1].transform.localPosition.x - _offsetBetweenTrampAndTrig, 1.5f, 0);
        }

        private void RemoveTransformChildren(Transform holder)
        {
            if (holder.childCount > 0)
            {
                // Destroy takes effect at the end of the frame, so childCount does not shrink
                // during this loop and each child is visited once.
                for(int i=0; i < holder.childCount; i++)
                {   
                    Destroy(holder.GetChild(i).gameObject);
                }
            }
        }

        public void HideQuestBox()
        {
            // Subtracting Vector3.down adds 100 to the world y, lifting the box out of the scene.
            _questBox.transform.position -= Vector3.down * 100;
        }
    }
}

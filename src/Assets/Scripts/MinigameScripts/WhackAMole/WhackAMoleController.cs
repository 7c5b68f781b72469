/*
 * Runs a whack-a-mole board made of a list of WhackAMoleElement holes, smile and star templates
 * that get cloned into them, particle lamps, and one Animator for the panel and picture. Each
 * public method acts on one element by its index: it opens or closes the cover, shows, hides or
 * taps the smile, or removes it. WaitForSuccess lets a coroutine wait until a tap lands. Elements
 * report taps through delegates wired in Start. A successful tap records LastClickedElement and
 * LastClickedWasStar and sets the flag that WaitForSuccess polls. Every hit or miss spawns a
 * particle, which is destroyed one second later.
 */
using System.Collections;
using System.Collections.Generic;
using ParticlePlayground;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class WhackAMoleController : MonoBehaviour
    {
        #region Private fields

        [SerializeField] private Animator _animator;
        [SerializeField] private List<WhackAMoleElement> _elements;
        /// <summary>
        /// These are templates that WhackAMoleElement.SetSmile clones; the objects in this list are
        /// never placed in a hole themselves.
        /// </summary>
        [SerializeField] private List<GameObject> _smiles;
        [SerializeField] private GameObject _star;
        [SerializeField] private Transform _pictureDummy;
        [SerializeField] private GameObject _bigStar;

        [SerializeField] private GameObject _sucessParticle;
        [SerializeField] private GameObject _failParticle;

        [SerializeField] private PlaygroundParticlesC _idleLamps;
        [SerializeField] private PlaygroundParticlesC _attentionLamps;

        /// <summary>
        /// Only ClickWasSuccessfull sets this, and WaitForSuccess clears it on entry, so it marks a
        /// success since the latest wait began.
        /// </summary>
        private bool _clickWasDone;
        #endregion

        #region Public consts
        /// <summary>
        /// Passing this as smileId to OpneCover selects the _star template instead of an entry of
        /// _smiles.
        /// </summary>
        public const int StarId = -1;
        #endregion

        #region Properties

        public int ElementsCount { get { return _elements.Count; } }

        public int SmilesCount { get { return _smiles.Count; } }

        public Vector3 ParticlesPosition { get { return _pictureDummy.position; } }

        /// <summary>
        /// Index in _elements of the element whose successful tap came last; it is only meaningful
        /// once WaitForSuccess has finished.
        /// </summary>
        public int LastClickedElement { get; private set; }

        public bool LastClickedWasStar { get; private set; }

        #endregion

        # region Protected methods

        protected void Start()
        {
            // The originals are hidden because they serve as templates; each clone is activated
            // explicitly when it is placed.
            foreach (var smile in _smiles)
            {
                smile.SetActive(false);
            }

            for (int i = 0; i < _elements.Count; i++)
            {
                // Copying i gives each lambda its own index; if the loop variable were captured,
                // every handler would see the value it had at the end of the loop.
                var closure = i;
                _elements[i].OnSuccessfullClick = (pos, star) =>
                {
                    ClickWasSuccessfull(pos, closure, star);
                };
                _elements[i].OnFailClick = ClickFailed;
            }

            _star.SetActive(false);

            // The helper is optional; without one in the children, the big star and star sound
            // only change through direct calls to EnableBigStar and PlayStarSfx.
            var hepler = GetComponentInChildren<WhackAMoleAnimationHelper>();
            if (hepler != null)
            {
                hepler.OnStarEnabled = EnableBigStar;
                hepler.OnPlayStarSound = PlayStarSfx;
            }


            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_starts", false);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs for a tap on an element whose input is open. id is that element's index and star
        /// tells whether its clone came from the star template.
        /// </summary>
        private void ClickWasSuccessfull(Vector3 pos, int id, bool star)
        {
            var particle = Instantiate(_sucessParticle);
            particle.transform.position = pos;
            particle.SetActive(true);
            StartCoroutine(DestroyParticle(particle));

            LastClickedWasStar = star;
            LastClickedElement = id;
            // Setting this ends the current WaitForSuccess loop on its next frame.
            _clickWasDone = true;

            // A star clone gets its own tap sound, separate from ordinary smiles.
            App.Instance.SoundPlayer.PlaySound(star ? "sfx/whack_a_mole_star_tapped" : "sfx/whack_a_mole_right_tap", false);
        }

        /// <summary>
        /// A miss records nothing, so WaitForSuccess keeps waiting.
        /// </summary>
        private void ClickFailed(Vector3 pos)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_wrong_tap", false);

            var particle = Instantiate(_failParticle);
            particle.transform.position = pos;
            particle.SetActive(true);

            StartCoroutine(DestroyParticle(particle));
        }

        /// <summary>
        /// id indexes _elements, and smileId indexes _smiles unless it equals StarId (-1). For
        /// example, OpneCover(2, -1) clones the star into the third element and marks it as a star.
        /// Any other index outside a list's range throws.
        /// </summary>
        public void OpneCover(int id, int smileId)
        {
            var element = _elements[id];
            element.SetSmile(smileId == StarId ? _star : _smiles[smileId], smileId == StarId);

            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_smile_appears", false);

            element.OpenCover();
        }

        public void CloseCover(int id)
        {
            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_smile_disappers", false);

            var element = _elements[id];
            element.CloseCover();
        }

        /// <summary>
        /// Opens the element's input, so taps on it count as successes until HideSmile or
        /// TapElement closes it.
        /// </summary>
        public void ShowSmile(int id)
        {
            var element = _elements[id];
            element.ShowObject();
        }

        public void HideSmile(int id)
        {
            var element = _elements[id];
            element.HideObject();
        }

        public void TapElement(int id)
        {
            var element = _elements[id];
            element.TpaObject();
        }

        /// <summary>
        /// Removes the element's cloned smile and leaves its animators as they are.
        /// </summary>
        public void DisableSmile(int id)
        {
            var element = _elements[id];
            element.DestroySmile();
        }

        public void EmitIdleParticles(bool flag)
        {
            _idleLamps.emit = flag;
        }

        public void EmitAttentionParticles(bool flag)
        {
            _attentionLamps.emit = flag;
        }

        /// <summary>
        /// The flag is cleared first, so a success recorded before this call does not end the wait;
        /// after that it yields each frame until a successful tap. A tap on any element ends it,
        /// and LastClickedElement tells which one it was.
        /// </summary>
        public IEnumerator WaitForSuccess()
        {
            _clickWasDone = false;
            while (!_clickWasDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The rotation sound starts 0.7 seconds after the push trigger fires.
        /// </summary>
        public void Push()
        {
            _animator.SetTrigger("push");
            StartCoroutine(PlayDelayedPushSound());
        }

        private IEnumerator PlayDelayedPushSound()
        {
            yield return new WaitForSeconds(0.7f);
            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_panel_rotates", false);   
        }

        public void ShowPicture()
        {
            _animator.SetTrigger("show_picture");
        }

        public void HidePicture()
        {
            _animator.SetTrigger("hide_picture");
        }

        /// <summary>
        /// Reparents the picture under the picture dummy and resets its local position, rotation
        /// and scale, so it sits at ParticlesPosition at the dummy's scale.
        /// </summary>
        public void SetPicture(Transform picture)
        {
            picture.parent = _pictureDummy;
            picture.localPosition = Vector3.zero;
            picture.localScale = Vector3.one;
            picture.localRotation = Quaternion.identity;
            picture.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only deactivates the picture; it stays parented to the dummy.
        /// </summary>
        public void HidePicture(Transform picture)
        {
            picture.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each element destroys its smile and jumps both of its animators to the default state.
        /// </summary>
        public void ResetElements()
        {
            foreach (var element in _elements)
            {
                element.Restore();
            }
        }

        /// <summary>
        /// Reached directly or through the helper's OnStarEnabled; it shows or hides the big star
        /// object.
        /// </summary>
        public void EnableBigStar(bool flag)
        {
            _bigStar.SetActive(flag);
        }

        public void SetStarAnimatorState(bool flag)
        {
            _animator.SetBool("star", flag);
        }

        /// <summary>
        /// Destroys go one second after the coroutine starts. The coroutine runs on this component,
        /// so deactivating or destroying the controller's GameObject stops it before the destroy
        /// happens.
        /// </summary>
        public IEnumerator DestroyParticle(GameObject go)
        {
            yield return new WaitForSeconds(1f);
            Destroy(go);
        }


        public void PlayRewardSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_reward", false);
        }

        public void PlayStarSfx()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/whack_a_mole_star_reward", false);
        }
        #endregion
    }
}

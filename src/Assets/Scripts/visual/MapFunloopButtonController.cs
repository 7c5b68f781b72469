/*
 * Drives the map's fun-loop button through animator triggers and sounds: show, hide, hit, an epic
 * entrance and an attention pulse. A tap runs a coroutine that shows the session-blocked window if
 * the session is blocked. Otherwise it plays the tap feedback, disables UI input and opens the fun
 * selection scene one second later. The navigation context is chosen from the reward new-mark flag
 * before that flag is cleared.
 */
using Dramevio.Core;
using Dramevio.PreSchool.Blocker;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dramevio.PreSchool.Map
{
    public class MapFunloopButtonController : MonoBehaviour
    {
        /// <summary>
        /// Context passed to the fun selection scene when the button is tapped while the general
        /// new-mark is set.
        /// </summary>
        public const string OPEN_FUN_SELECTION_AFTER_REWARD = "open_fun_selection_after_reward";

        private const string PARTICLES_NAME = "pp_gift_splash";

        [SerializeField] private Animator _animator;

        public void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnFunloopButton);
        }

        public void SetupAttentionSeeker()
        {
            // The attention animation runs only when there are new rewards and the general
            // new-mark is still set.
            bool attention = UnlockableRewards.Instance.HasNew && UnlockableRewards.Instance.ShowGeneralNewMark;
            _animator.SetBool("attention", attention);
        }

        /// <summary>
        /// Locks camera swipe input while the "show_epic" trigger plays until the animator reaches
        /// "epic_wait". It then unlocks input and calls onFinish, if one was given.
        /// </summary>
        public IEnumerator EpicShow(System.Action onFinish)
        {
            SwipeCamera.Instance.InputLocked = true;
            yield return _animator.SetTriggerAndWait("show_epic", "epic_wait");
            SwipeCamera.Instance.InputLocked = false;
            if (onFinish != null)
            {
                onFinish.Invoke();
            }
        }

        /// <summary>
        /// With force set, the "show_force" trigger is used instead of "show".
        /// </summary>
        public void Show(bool force)
        {
            if(force)
            {
                _animator.SetTrigger("show_force");
            }
            else
            {
                _animator.SetTrigger("show");
            }
        }

        public void Hide()
        {
            _animator.SetTrigger("hide");
        }

        public void Hit()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/rewardseeker");
            _animator.SetTrigger("hit");
        }

        public void PlayEpicShowSound()
        {
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_fun_btn_activate");
        }

        private void SpawnParticles()
        {
            UnitySingleton<App>.Instance.ParticlesManager.SpawnParticles(PARTICLES_NAME,
                transform.position);
        }

        private void OnFunloopButton()
        {
            StartCoroutine(StartFunloopScreen());
        }

        private IEnumerator StartFunloopScreen()
        {
            // A blocked session shows the blocked window and ends the coroutine before any flag or
            // input state changes.
            if (SessionBlocker.Instance.CurrentSessionBlocked)
            {
                UnitySingleton<App>.Instance.WindowManager.ShowWindow(
                    UnitySingleton<App>.Instance.WindowManager.WindowSessionBlocked);
                yield break;
            }

            // The context is read before the flag is cleared; reading it after the next line would
            // always give null.
            string context = UnlockableRewards.Instance.ShowGeneralNewMark ? OPEN_FUN_SELECTION_AFTER_REWARD : null;
            UnlockableRewards.Instance.ShowGeneralNewMark = false;

            if (EventSystem.current != null)
            {
                // Disables the event system so no further UI taps get through during the
                // one-second delay before navigation.
                EventSystem.current.enabled = false;
            }
            // Fires "tap" on this object's own Animator component, which is looked up here and may
            // differ from the serialized _animator.
            GetComponent<Animator>().SetTrigger("tap");
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/button_on_tap");

            (Scene.Instance as MapScene).ShowOverload();

            yield return new WaitForSeconds(1f);

            // The context argument is passed only when it was set, and the one-argument Navigate
            // is used otherwise.
            if (string.IsNullOrEmpty(context))
            {
                NavigationService.Navigate("fun_selection_scene");
            }
            else
            {
                NavigationService.Navigate("fun_selection_scene", context);
            }
        }
    }
}

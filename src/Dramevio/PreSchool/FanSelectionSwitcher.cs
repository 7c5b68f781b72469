/*
 * Keeps only the tabs matching a chosen type active: while enabled, each tab's click is routed to
 * SetFanTabSelected, which stores the type and activates matching tabs while deactivating the
 * rest. SwitchAllOff turns every tab off but keeps the stored type, so RestoreLastState can
 * reapply it later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    public class FanSelectionSwitcher : MonoBehaviour
    {
        #region Trigger names 
        private const string _SHOW_TRIGGER_NAME = "show";
        private const string _HIDE_TRIGGER_NAME = "hide";
        #endregion

        public List<FanSelectionTab> fanTabsList = new List<FanSelectionTab>();

        [SerializeField]
        private Animator _animator;

        private FanSelectionTypes _lastType;
        public FanSelectionTypes ActiveTab { get { return _lastType; } }

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable stops a disabled switcher from
            // reacting to clicks and avoids duplicate handlers after re-enabling.
            fanTabsList.ForEach(t => t.OnFanTabClick += SetFanTabSelected);
        }

        private void OnDisable()
        {
            fanTabsList.ForEach(t => t.OnFanTabClick -= SetFanTabSelected);
        }

        public void SetFanTabSelected(FanSelectionTypes fanType)
        {
            _lastType = fanType;
            fanTabsList.ForEach(t => t.SetActive(t.FanType == fanType));
        }

        public void SwitchAllOff()
        {
            fanTabsList.ForEach(t => t.SetActive(false));
        }

        public void RestoreLastState()
        {
            SetFanTabSelected(_lastType);
        }

        public void SetActive(bool state)
        {
            // Visibility of the whole switcher goes through animator triggers, not the tabs' own
            // state.
            _animator.SetTrigger(state ? _SHOW_TRIGGER_NAME : _HIDE_TRIGGER_NAME);
        }
    }
}

/*
 * Defines the particle behaviour of each state used by ObjectEffectController. A state spawns its
 * named particle through the app's particle manager the first time it is entered, keeps that
 * object for reuse, and drives its Animator with show, hide, tap and highlight parameters.
 * Subclasses add tap sounds, a highlight toggle and arrow-tail setup for the unknown state, and an
 * alternate show animation for accept.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dramevio.PreSchool
{
    public class ParticleEffectStateBase: IDisposable
    {
        protected readonly string _particleName;
        protected readonly bool _isUi;

        protected Animator _animator;
        protected GameObject _gameObject;

        public ParticleEffectStateBase(string particleName, bool isUi)
        {
            _particleName = particleName;
            _isUi = isUi;
        }

        /// <summary>
        /// Spawns only once, and only when a particle name is given; later calls return the stored
        /// object, so the position matters only on the first spawn. UI states use the UI-position
        /// spawn call.
        /// </summary>
        protected virtual GameObject CreateParticle(Vector3 position)
        {
            if (_gameObject == null && !string.IsNullOrEmpty(_particleName))
            {
                var particlesManager = App.Instance.ParticlesManager;
                _gameObject = _isUi
                    ? particlesManager.SpawnAndGetWorldParticlesAtUiPosition(_particleName, position)
                    : particlesManager.SpawnAndGetParticles(_particleName, position);

                _animator = _gameObject.GetComponent<Animator>();
                _gameObject.SetActive(true);
            }
            return _gameObject;
        }

        public virtual void EnterState(Vector3 position) { }
        public virtual void ExitState() { }

        public virtual void OnSubmit() { }
        public virtual void OnSelect() { }
        public virtual void OnDeselect() { }
        public virtual void Reset() { }

        /// <summary>
        /// Destroys the spawned particle and drops the references, so a later CreateParticle would
        /// spawn a fresh one.
        /// </summary>
        public void Dispose()
        {
            Object.Destroy(_gameObject);
            _gameObject = null;
            _animator = null;
        }
    }

    public class ParticleEffectState : ParticleEffectStateBase
    {
        public ParticleEffectState(string particleName, bool isUi) : base(particleName, isUi) { }

        /// <summary>
        /// The first entry spawns the particle without firing a trigger; later entries reuse it and
        /// fire show, and the position is then ignored.
        /// </summary>
        public override void EnterState(Vector3 position)
        {
            if (_gameObject == null)
                _gameObject = CreateParticle(position);
            else
                _animator.SetTrigger("show");
        }

        public override void ExitState()
        {
            if (_animator != null)
                _animator.SetTrigger("hide");
        }
    }

    public class ParticleEffectStateUnknown : ParticleEffectState
    {
        private readonly ParticlesPivotHelper _helper;

        public ParticleEffectStateUnknown(string particleName, bool isUi, ParticlesPivotHelper helper)
            : base(particleName, isUi)
        {
            _helper = helper;
        }

        /// <summary>
        /// Runs after the base spawn so the particle exists; the pivot helper is applied again on
        /// every entry.
        /// </summary>
        public override void EnterState(Vector3 position)
        {
            base.EnterState(position);
            var helper = _gameObject.GetComponent<UnknownParticleEffectHelper>();
            helper.SetHelper(_helper);
        }        

        /// <summary>
        /// Also clears Highlighted, so a particle that was selected when the state was left does
        /// not come back highlighted.
        /// </summary>
        public override void ExitState()
        {
            base.ExitState();
            //dirty drity dirt hack
            _animator.SetBool("Highlighted", false);
        }

        public override void OnSelect()
        {
            _animator.SetBool("Highlighted", true);
        }

        public override void OnDeselect()
        {
            _animator.SetBool("Highlighted", false);
        }
    }

    public class ParticleEffectStateTapable : ParticleEffectState
    {
        public ParticleEffectStateTapable(string particleName, bool isUi) : base(particleName, isUi){}

        /// <summary>
        /// Plays the reject-tap sound and fires the tap trigger.
        /// </summary>
        public override void OnSubmit()
        {           
            App.Instance.SoundPlayer.PlaySound("sfx/object_x_icon_on_tap");
            _animator.SetTrigger("tap");
        }
    }

    public  class ParticleEffectStateAccapt : ParticleEffectStateTapable
    {
        private bool _showSimpleAnimation;

        public ParticleEffectStateAccapt(string particleName, bool isUi) : base(particleName, isUi){}

        /// <summary>
        /// The first entry spawns the particle. Later entries play the full show animation only on
        /// the first entry after a Reset, and show_simple otherwise. Example: enter, leave, enter
        /// again gives the spawn and then show_simple; after ResetObject, the next entry plays
        /// show.
        /// </summary>
        public override void EnterState(Vector3 position)
        {
            if (_gameObject == null)
                _gameObject = CreateParticle(position);
            else
                _animator.SetTrigger(_showSimpleAnimation ? "show_simple" : "show");
            _showSimpleAnimation = true;
        }

        public override void Reset()
        {
            _showSimpleAnimation = false;
        }

        public override void OnSubmit()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/object_v_icon_on_tap");
            _animator.SetTrigger("tap");
        }
    }
}

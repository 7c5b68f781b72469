/*
 * Drives the colour selection screen. Each car's Tappable is wired to Tap in Start and unwired in
 * OnDestroy. Tapping a car marks it selected and deselects the rest by name. While a PickMaterial
 * listener is attached, a tap also unlocks the start button once and passes the car's racer and
 * car materials to the listener. LessonRacing calls ShowCars, ShowStartButton, HideCars and
 * HideStartButton in turn, and reads Tappable to wait for the start tap.
 */
using Dramevio.PreSchool.RacingLesson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class RacingColorChoice : MonoBehaviour
    {        
        [SerializeField]
        Animator _startButton;

        [SerializeField]
        List<CarMterialHolder> _cars;

        /// <summary>
        /// Looked up on the start button's object each time it is read.
        /// </summary>
        public Tappable Tappable
        {
            get
            {
                return _startButton.gameObject.GetComponent<Tappable>();
            }
        }

        private void Start()
        {
            foreach (var item in _cars)
            {
                item.Tappable.OnSubmitAction += Tap;
            }
        }

        private void OnDestroy()
        {
            foreach (var item in _cars)
            {
                item.Tappable.OnSubmitAction -= Tap;
            }
        }

        public void ShowStartButton()
        {
            _startButton.SetTrigger("button_show");
        }

        /// <summary>
        /// Makes button_active fire only on the first pick; later picks leave the button as it is.
        /// </summary>
        bool _startButtonUnlocked = false;
        public void EnablrStartButton()
        {
            if (!_startButtonUnlocked)
            {
                _startButtonUnlocked = true;
                _startButton.SetTrigger("button_active");
            }
        }

        public void HideStartButton()
        {
            _startButton.SetTrigger("button_hide");
        }

        public void ShowCars()
        {
            foreach (var item in _cars)
            {
                item.Animator.SetTrigger("car_color_show");
            }
        }

        public void HideCars()
        {
            foreach (var item in _cars)
            {
                item.Animator.SetTrigger("car_color_hide");
            }
        }



        public Action<Material, Material> PickMaterial;

        void Tap(Tappable tappable, Gesture gest)
        {
            foreach (var item in _cars)
            {
                // Matches by object name, so each holder's object and its Tappable's object must
                // share a name, and any holders with the same name are all selected.
                if (item.name == tappable.name )
                {
                    item.Animator.SetBool("car_color_selected", true);
                    if (PickMaterial != null)
                    {
                        EnablrStartButton();
                        PickMaterial(item.RacerMaterial, item.CarMaterial);
                    }
                }
                else
                {
                    item.Animator.SetBool("car_color_selected", false);
                }
            }
        }
    }
}

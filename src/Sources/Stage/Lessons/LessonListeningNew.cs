/*
 * Plays each lesson object's word sound under a filling subtitle, runs the whole list several
 * times, then marks every word as passed. The main coroutine creates the subtitle object and waits
 * for its play button to set _play. It then walks all passes and objects, and each word shows a
 * point animation whose size comes from a fractional carry. Last, it writes full points and a 100
 * score for every object. The reset destroys the subtitle object and stops a running fill, so a
 * restarted lesson starts from the play button again.
 */
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.Utils.Collection;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using ASRResult = DorneRen.ASRResult;

namespace Dramevio.PreSchool
{
    public class LessonListeningNew : BaseLesson
    {
        public override string IntMode => "listening_int_mode";
        private Coroutine _fillCoroutine;
        private FilledByTimeText _foxSubtitles;
        private bool _play;
        private int _loopsCount = 3;

        protected override IEnumerator MainCoroutine()
        {
            // The pass count falls as the list grows: fewer than 5 objects give 3 passes, 5 to 7
            // give 2, and 8 or more give 1.
            if (_objects.Length < 5)
            {
                _loopsCount = 3;
            }
            else if (_objects.Length < 8)
            {
                _loopsCount = 2;
            }
            else
            {
                _loopsCount = 1;
            }

            _foxSubtitles = GameObject.Instantiate(Resources.Load<FilledByTimeText>("UIElements/SubtitlesObject"), Scene.Instance.Canvas.transform);
            _foxSubtitles.OnPlayButtonClick.AddListener(() => { _foxSubtitles.ShowSubtitles(); _play = true; });

            // Waits a frame at a time until the play-button listener sets _play.
            while (!_play)
            {
                yield return true;
            }
            _foxSubtitles.HidePlayButton();
            yield return new WaitForSeconds(0.5f);
            float error = 0;
            for (int loopNum = 0; loopNum < _loopsCount; loopNum++)
            {
                for (int i = 0; i < _objects.Length; i++)
                {

                    InteractiveObject item = _objects[i];
                    AudioClip clip = ResourceManager.Instance.GetResourceValue<AudioClip>(item.WordSound);
                    _foxSubtitles.SetText(item.Title);
                    _fillCoroutine = StartCoroutine(_foxSubtitles.AnimateFill(Time.time + clip.length));
                    yield return new WaitForAudio(item.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, true);

                    // Spreads MaxPointsPerWord over the passes and carries the lost fractions in
                    // error. For example, 10 points and 3 passes give 3.33 per word. The error
                    // reaches about 0.33, 0.67 and 1.0, which is not above 1, so the fourth word
                    // shows 4 and keeps 0.33.
                    float points = (float)MaxPointsPerWord / _loopsCount;
                    error += points - Mathf.FloorToInt(points);
                    if (error > 1)
                    {
                        points += 1;
                        error -= 1;
                    }

                    // The final word of the final pass gets one extra point, to make up part of
                    // what flooring drops.
                    if (i == _objects.Length - 1 && loopNum == _loopsCount - 1)
                    {
                        points += 1;
                    }

                    // These points only size the animation; nothing about scoring is stored inside
                    // the loop.
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(item.BestStars, _foxSubtitles.WordEndWorldPosition, Mathf.FloorToInt(points)));
                    yield return new WaitForSeconds(2);
                }
            }

            // After all passes every object counts as passed with the full MaxPointsPerWord,
            // whatever the child did.
            for (int i = 0; i < _objects.Length; i++)
            {
                SetSuccessOnWord(_objects[i].WordID, true);
                _objects[i].BestStars = 1;
                _objects[i].BestPoints = MaxPointsPerWord;
                var asrRes = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
                _attemptData.Add(new AttemptData(_objects[i].WordID, _objects[i].ASRGrammar, 100, asrRes, 0, true));
            }
            _foxSubtitles.gameObject.SetActive(false);
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();
            _play = false;
            if (_foxSubtitles != null)
            {
                GameObject.Destroy(_foxSubtitles.gameObject);
                _foxSubtitles = null;
            }
            // Stops a fill animation that is still running when the reset comes in the middle of a
            // word.
            if (_fillCoroutine != null)
            {
                StopCoroutine(_fillCoroutine);
            }
        }
    }
}

/*
 * Runs the fill-word mini-game: it loads the prefab root and points a mini_game-only camera at it
 * for rendering and touch. It then plays one round per lesson word. Each round highlights the next
 * letter, shows a row of bottom letters made of one letter from the word plus random letters, and
 * waits for the controller's verdict. Success scores the word and moves to the next; a fail plays
 * feedback and refreshes the row. LocalClear clears the controller's objects and destroys the
 * controller.
 */
using System;
using System.Collections; 
using System.Collections.Generic;
using System.Linq;
using UnityEngine; 

namespace Dramevio.PreSchool
{
    public class LessonFillWord : LessonMiniGame
    {
        /// <summary>
        /// Together with consonants, these are the 26 lower-case letters drawn from as decoys.
        /// </summary>
        private readonly char[] vowels = {'a','e','i','o','u'};

        private readonly char[] consonants = {
            'b','c','d','f','g','h','j','k','l','m','n','p','q','r','s','t','v','w','x','y','z'
        };

        private FillWordController _controller;
        /// <summary>
        /// Total number of letters in the bottom row, including the one from the word.
        /// </summary>
        [SerializeField] private int _guessLettersNum;
        
        public override string IntMode
        {
            get
            {
                return "game_fill_word";
            }
        }

        //game logic
        protected override void PrepareObjects()
        {
            base.PrepareObjects();
            var prefab = Resources.Load<GameObject>("MiniGames/fill_word_root");
            var root = Instantiate(prefab);
            _controller = root.GetComponentInChildren<FillWordController>();
            
            //camera preparations
            var tempObjs = new List<InteractiveObject>(_instantiatedObjects);
            var names = new List<string>();
            for (int i = 0; i < tempObjs.Count; i++)
            {
                InteractiveObject obj = tempObjs[i];
                names.Add(obj.Title);
            }
            
            Camera camera = root.GetComponentInChildren<Camera>(true);
            camera.tag = "MainCamera";
            // Set camera layer to mini_game only
            int layer = 1 << LayerMask.NameToLayer("mini_game");
            // The mask has one bit set, at the mini_game layer's index; layer 8, for example,
            // would give 256. Rendering and 3D touch picking both use this mask.
            camera.cullingMask = layer;
            _eCam = new ECamera(camera);
            // Registered with EasyTouch so touches are resolved through this camera.
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = layer;
            
            _controller.Init();
            _controller.gameObject.SetActive(true);
        }
        
        protected override IEnumerator MainCoroutine()
        {
            var wordNum = 0;
            var wordObj = _instantiatedObjects[wordNum];
            var bottomLetters = GetRandomChars(wordObj.Title);
            var newRound = true;
            var letterNum = 0;
            
            // The silhouette is shown once, from the first word's title, before the loop starts.
            yield return _controller.ShowWordSilhouette(wordObj.Title);
            
            while(!IsComplete())
            {   
                if (newRound)
                {
                    // letterNum counts finished words and is the index passed to the highlight.
                    yield return _controller.HighlightNextLetter(letterNum);
                    yield return _controller.ShowBottomLetters(bottomLetters);
                    newRound = false;
                }
                
                // Results other than SUCCESS and FAIL loop back to wait again, without redrawing
                // the row.
                yield return _controller.WaitPlayerInteraction();
                if (_controller.LastResult == FillWordController.Result.SUCCESS)
                {
                    SetSuccessOnWord(wordObj.WordID, true);
                    SetScoreOnWord(wordObj.WordID, 1, MaxPointsPerWord);
                    // Leaves the loop once every word has been scored, even if IsComplete has not
                    // yet turned true.
                    if (++wordNum >= _instantiatedObjects.Count) break;
                    wordObj = _instantiatedObjects[wordNum];
                    bottomLetters = GetRandomChars(wordObj.Title);
                    newRound = true;
                    letterNum++;
                }
                else if (_controller.LastResult == FillWordController.Result.FAIL)
                {
                    yield return _controller.PlayFail();
                    yield return _controller.UpdateBottomLetters();
                }
            }
            
            yield return _controller.PlayOutro();
        }

        private char[] GetRandomChars(string word)
        {
            // Integer Random.Range excludes its max, so any index of the word can be picked; an
            // empty word throws here.
            var centralLetter = word[UnityEngine.Random.Range(0, word.Length)];
            // Ordering by fresh GUIDs shuffles the 26 letters. With _guessLettersNum 4, for
            // example, 3 of them are taken. The word's letter can also be among them, which gives
            // a duplicate.
            var shuffled = vowels.Union(consonants).OrderBy(item=> Guid.NewGuid()).Take(_guessLettersNum - 1).ToList();
            // The insert index runs from 0 to Count, so the word's letter may also land last.
            shuffled.Insert(UnityEngine.Random.Range(0, shuffled.Count + 1), centralLetter);
            return shuffled.ToArray();
        }

        protected override void LocalClear()
        {
            base.LocalClear();
            _controller.ClearObjects();
            Destroy(_controller.gameObject);
        }
    }
}

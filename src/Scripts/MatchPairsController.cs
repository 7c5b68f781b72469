/*
 * Runs a six-card memory deck in which the target word and two other random words each appear on
 * two cards. AssignCards keeps each word's original object and a clone, so one word can show on
 * two cards at once. SpawnCardsOnDeck deals the first layout and UpdateCardsOnDeck reuses the same
 * cards for later rounds. The remaining coroutines show, hide, shuffle and idle the cards and wait
 * for taps. _cards maps each card to the word it currently shows, so a tap can be resolved to a
 * word. AssignCards must run before any deal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Utils.Select;

namespace Dramevio.PreSchool
{
    public class MatchPairsController : MonoBehaviour
    {
        [SerializeField] private GameObject _cardPrefab;
        [SerializeField] private Transform _dummiesFor6;
        [SerializeField] private LuckyDipAnimationHelper _animationHelper;
        [SerializeField] private Transform _centerPoint;
        [SerializeField] private float _pauseAfterWordSay;

		/// <summary>
		/// Bounds of the random pause between idle animations while the player is away.
		/// </summary>
		[Space(15)][SerializeField] private float _minIdleTime = 2.0f;
		[SerializeField] private float _maxIdleTime = 4.0f;

		/// <summary>
		/// How long the faces stay visible in easy and hard mode; WaitCardsHide counts time already
		/// spent against this.
		/// </summary>
		[SerializeField] private float _cardsShowTimeEasy = 2.0f;
		[SerializeField] private float _cardsShowTimeHard = 2.0f;

        [SerializeField] private int _failsBeforeTutorial = 4;
        [SerializeField] private float _timeBeforeTaskRepeat = 5.0f;

		private const float DELAY_BETWEEN_CARDS_APPEAR_ANIMATION = 0.1f;
		private const float DELAY_BETWEEN_CARDS_HIDE_ANIMATION = 0.07f;

		/// <summary>
		/// Maps each card to the word it currently shows. Filled by the first deal and reassigned
		/// on each later deal.
		/// </summary>
		private readonly Dictionary<MatchPairsCard, InteractiveObject> _cards = new Dictionary<MatchPairsCard, InteractiveObject>();

        private InteractiveObject[] _randomItems;
        private List<InteractiveObject> _objects;
		/// <summary>
		/// Each word's original GameObject paired with one clone, so two cards can show the same
		/// word.
		/// </summary>
		private Dictionary<InteractiveObject, GameObjectsPair> _cardGameObjects;

        private bool _idleActive;
        private List<MatchPairsCard> _cardsGOs;
        private bool _spawnedCards;

        public MatchPairsCard LastClickedCard { get; private set; }
        public InteractiveObject LastClickedObject { get; private set; }

        public float TimeBeforeTaskRepeat
        {
            get { return _timeBeforeTaskRepeat; }
        }

        public bool EasyMode { get; set; }

        public Vector3 CenterPoint
        {
            get { return _centerPoint.position; }
        }

        public int FailsBeforeTutorial { get { return _failsBeforeTutorial; } }
        public bool PlayerAway { set { _idleActive = value; } }

        public void Awake()
        {
            // Either the animation helper's callback or the end of SpawnCardsOnDeck releases
            // WaitCardsAppear.
            _animationHelper.OnSpawnCards = () =>
			{
				_spawnedCards = true;
			};
            // Hiding the prefab makes each instantiated card start inactive until it is set up.
            _cardPrefab.SetActive(false);
        }

		public void Start()
		{
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_card_appear");
		}

        void ShuffleGameElementsArray()
        {
            // Runs Length/2 + Length%2 times, which is 3 for six items, and swaps slot i with a
            // random slot each time.
            for (var i = 0; i < _randomItems.Length / 2 + _randomItems.Length % 2; i++)
            {
				var j = UnityEngine.Random.Range(0, _randomItems.Length);
                var x = _randomItems[j];
                _randomItems[j] = _randomItems[i];
                _randomItems[i] = x;
            }
        }

        public void AssignCards(List<InteractiveObject> objects)
        {
            _objects = objects;
			_cardGameObjects = new Dictionary<InteractiveObject, GameObjectsPair>();
			foreach (var card in objects)
			{
				_cardGameObjects.Add(card, new GameObjectsPair(card.GameObject, Instantiate(card.GameObject)));
			}
        }

        public void SpawnCardsOnDeck(InteractiveObject elementToFind)
		{
			var dummiesParent = _dummiesFor6;

            // Slots 0 and 1 hold the target word, and each later pair of slots holds a different
            // word from _objects.
            _randomItems = new InteractiveObject[6];
            
			_randomItems[0] = elementToFind;
			_randomItems[1] = elementToFind;

			for (var i = 2; i < _randomItems.Length; i += 2)
            {
                // Picks at random a word whose WordID is not yet in the array, so the three pairs
                // are different words.
                var randomElement = SelectUtils.Select(_objects, (miniGameElement => 
					!Array.Exists(_randomItems, 
						(item => item != null && item.WordID == miniGameElement.WordID)
					)), SelectUtils.Policy.Random);
                _randomItems[i] = randomElement;
                _randomItems[i+1] = randomElement;
            }

            ShuffleGameElementsArray();

			for (var i = 0; i < dummiesParent.childCount; i++)
            {
				var cardTransform = dummiesParent.GetChild(i);
				var cardGameObject = Instantiate(_cardPrefab);
				var card = cardGameObject.GetComponent<MatchPairsCard>();

                cardGameObject.transform.parent = cardTransform;
                cardGameObject.transform.localPosition = Vector3.zero;
                cardGameObject.transform.localRotation = Quaternion.identity;
                cardGameObject.transform.localScale = Vector3.one;

				// Each card takes a random remaining non-null slot, and that slot is then cleared.
				// The dummy parent needs at most six children, because a seventh would find no
				// non-null slot and First would throw.
				var randomPair = _randomItems.Select((value, index) => new {value, index})
					.OrderBy(item => UnityEngine.Random.Range(0, 100)).First(item => item.value != null);
				_randomItems[randomPair.index] = null;

				// The first card with a word gets whichever of that word's two objects is
				// inactive, checking the original first.
				var cardObject = _cardGameObjects[randomPair.value].GetAvailableObject();
			    if (cardObject != null)
			    {
			        card.ApplyObject(cardObject, randomPair.value.WordID);
			    }
			    else
			    {
                    Debug.LogError("Can't setup picture on card");
			    }
                cardGameObject.SetActive(true);

				_cards.Add(card, randomPair.value);
            }
            _cardsGOs = new List<MatchPairsCard>(_cards.Keys);
			_spawnedCards = true;
        }

        /// <summary>
        /// Deals new words onto the existing cards without creating any. All word objects are
        /// hidden and unparented first so GetAvailableObject can hand them out again.
        /// </summary>
        public void UpdateCardsOnDeck(InteractiveObject elementToFind)
        {
            foreach (var cardObjects in _cardGameObjects)
            {
                cardObjects.Value.FreeObjects();
            }

            _randomItems[0] = elementToFind;
            _randomItems[1] = elementToFind;

            for (var i = 2; i < _randomItems.Length; i += 2)
            {
                // Besides the slots filled in this round, the filter also sees any slot the
                // previous deal left non-null.
                var randomElement = SelectUtils.Select(_objects, (miniGameElement =>
                    !Array.Exists(_randomItems,
                        (item => item != null && item.WordID == miniGameElement.WordID)
                    )), SelectUtils.Policy.Random);
                _randomItems[i] = randomElement;
                _randomItems[i + 1] = randomElement;
            }

            ShuffleGameElementsArray();

            foreach (var card in _cardsGOs)
            {
                var randomPair = _randomItems.Select((value, index) => new {value, index})
                    .OrderBy(item => UnityEngine.Random.Range(0, 100)).First(item => item.value != null);
                _randomItems[randomPair.index] = null;

                var cardObject = _cardGameObjects[randomPair.value].GetAvailableObject();
                card.ApplyObject(cardObject, randomPair.value.WordID);
                _cards[card] = randomPair.value;
            }
        }

        public IEnumerator WaitCardsAppear()
		{
			// Polls once per frame until the cards are marked as spawned.
			while (!_spawnedCards)
			{
				yield return null;
			}
		}

		public IEnumerator WaitCardsClick()
		{
		    var tappables = _cardsGOs.Select(matchPairsCard => matchPairsCard.Tappable);
			var waiter = new WaitForTappableClick(tappables, false);
			yield return waiter;

			// The waiter's Current is the tapped Tappable; its card leads through _cards to the
			// word shown.
			var tp = waiter.Current;
			LastClickedCard = tp.GetComponent<MatchPairsCard>();
			LastClickedObject = _cards[LastClickedCard];
		}

		public IEnumerator WaitCardsShuffle()
		{
            // Yields one frame before hiding starts.
            yield return true;

			MatchPairsCard card = null;
			// Cards hide in a random order, 0.07 s apart, and then reappear in _cards order, 0.1 s
			// apart.
			var cardGOs = _cardsGOs.OrderBy(item => UnityEngine.Random.Range(0, 100));
			foreach (var item in cardGOs)
			{
				card = item;
				card.PlayHideFromTable();
				yield return new WaitForSeconds(DELAY_BETWEEN_CARDS_HIDE_ANIMATION);
			}
			foreach (var item in _cards)
			{
				card = item.Key;
				card.PlayShowOnTable();
				yield return new WaitForSeconds(DELAY_BETWEEN_CARDS_APPEAR_ANIMATION);
			}
		}

		/// <summary>
		/// Never ends on its own; it runs until the coroutine is stopped. While the player is away,
		/// it waits a random time between the idle bounds and then plays idle on every face-down
		/// card.
		/// </summary>
		public IEnumerator CardsPlayIdle()
		{
            while (true)
            {
                
                if (!_idleActive)
                {
                    yield return true;
                }
                else
                {
                    var idleTime = UnityEngine.Random.Range(_minIdleTime, _maxIdleTime);
                    var startTime = Time.time;
                    while (_idleActive && Time.time - startTime < idleTime)
                    {
                        yield return true;
                    }

                    // Skips the idle animation if the player came back during the wait.
                    if (!_idleActive)
                    {
                        continue;
                    }

                    foreach (var card in _cards)
                    {
                        if (!card.Key.FaceVisible)
                        {
                            card.Key.PlayIdle();
                        }
                    }
                }
            }
		}

		public IEnumerator WaitCardsShow()
		{
			var cardNum = 1;
			foreach (var card in _cards)
			{
				// Faces turn up one after another, and only the last card gets true.
				yield return card.Key.RotateTowards(cardNum == _cards.Count);
				cardNum++;
			}
		}

		public IEnumerator WaitCardsHide(float timeElapsed)
		{
		    // Example: hard time 2.0, 0.5 s already elapsed and a 0.5 s pause give 1.0 s more of
		    // visible faces after the pause.
		    var cardsShowTime = (!EasyMode)
		        ? _cardsShowTimeHard
		        : _cardsShowTimeEasy;

		    yield return new WaitForSeconds(_pauseAfterWordSay);
		    timeElapsed += _pauseAfterWordSay;
            Debug.Log(timeElapsed + " left " +(cardsShowTime - timeElapsed));
            yield return new WaitForSeconds(cardsShowTime - timeElapsed);

			var cardNum = 1;
			foreach (var card in _cards)
			{
				yield return card.Key.RotateBackwards(cardNum == _cards.Count);
				cardNum++;
			}
		}

        public void PlayTapSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_active_card_tapped");
        }

        public void PlayWrongTapSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_passive_card_tapped");
        }

		public void ClearObjects()
		{
		    foreach (var cardObjects in _cardGameObjects)
		    {
                cardObjects.Value.DestroyObjects();
            }
		}

		public IEnumerator StartCardDemonstration(string wordID)
		{
			// Each word sits on two cards; the demonstration uses the first matching card in deal
			// order and throws if there is none.
			var card = _cardsGOs.First(item => item.WordID == wordID);
			yield return card.StartDemonstration(_centerPoint.position);
		}

		public IEnumerator EndCardDemonstration(string wordID)
		{
			var card = _cardsGOs.First(item => item.WordID == wordID);
			yield return card.EndDemonstration();
		}

		/// <summary>
		/// Holds one word's two display objects; an object counts as available while it is
		/// inactive.
		/// </summary>
		class GameObjectsPair
		{
			private GameObject _object1;
			private GameObject _object2;

			public GameObjectsPair(GameObject object1, GameObject object2)
			{
				_object1 = object1;
				_object2 = object2;
			}

			public GameObject GetAvailableObject()
			{
			    // Checks the original before the clone. The Unity null check also skips destroyed
			    // objects, and the method returns null when neither object is inactive.
			    if (_object1 != null)
			    {
			        if (_object1.activeSelf == false)
			        {
			            return _object1;
			        }
			    }
			    if (_object2 != null)
			    {
			        if (_object2.activeSelf == false)
			        {
			            return _object2;
			        }
			    }
                Debug.LogWarning("both objects are not available");
			    return null;
			}

			public void FreeObjects()
			{
				_object1.SetActive(false);
				_object1.transform.SetParent(null);
				_object2.SetActive(false);
			    _object2.transform.SetParent(null);
			}

			/// <summary>
			/// Destroys both the original word object and its clone.
			/// </summary>
			public void DestroyObjects()
			{
				Destroy(_object1);
				Destroy(_object2);
			}
		}
	}
}

/*
 * Lays out and tracks the cards for one lucky-dip round. Callers pass the objects to AssignCards.
 * SpawnCardsOnDeck, wired to the animation helper in Awake, clones the hidden card prefab onto a
 * slot layout chosen by the object count and maps each card to its object. Coroutines then wait
 * for spawning to finish and for a tap on a card that is not yet Selected, and expose the result
 * as LastClickedCard and LastClickedObject. Lookup by word ID, random idle times and sound cues
 * complete the round support.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Dramevio.PreSchool
{
    public class LuckyDipController : MonoBehaviour
    {
        [SerializeField] private GameObject _cardPrefab;
        [SerializeField] private Transform DummiesFor4;
        [SerializeField] private Transform DummiesFor5;
        [SerializeField] private Transform DummiesFor6;
        [SerializeField] private LuckyDipAnimationHelper _animationHelper;
        [SerializeField] private Transform _centerPoint;
        [SerializeField] private float _minIdleTime = 2.0f;
        [SerializeField] private float _maxIdleTime = 4.0f;
        [SerializeField] private float _startCardsSequenceDelay = 0.1f;
        private readonly Dictionary<LuckyDeepCard, InteractiveObject> _cards = new Dictionary<LuckyDeepCard,InteractiveObject>();
        private List<InteractiveObject> _objects;
        private bool _spawnedCards;

        public LuckyDeepCard LastClickedCard { get; private set; }

        public InteractiveObject LastClickedObject { get; private set; }

        public Vector3 CenterPoint
        {
            get { return _centerPoint.position; }
        }

        public void Awake()
        {
            // Spawning is started by the helper's callback, not by Start, so AssignCards must run
            // before the helper fires or _objects is null.
            _animationHelper.OnSpawnCards = SpawnCardsOnDeck;
            
            // The prefab acts as a hidden template. Each clone is activated only after it has been
            // set up.
            _cardPrefab.SetActive(false);
        }

        public void Start()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_card_appear");
        }

        public void AssignCards(List<InteractiveObject> objects)
        {
            _objects = objects;
        }

        public void SpawnCardsOnDeck()
        {
            Transform objperformCoordinates = null;
            int objCount = _objects.Count;
            // Chooses the slot layout from the object count. Any count other than 4, 5 or 6 is
            // logged and falls back to the six-slot layout.
            switch(objCount)
            {
                case 4:
                    objperformCoordinates = DummiesFor4;
                    break;
                case 5:
                    objperformCoordinates = DummiesFor5;
                    break;
                case 6:
                    objperformCoordinates = DummiesFor6;
                    break;
                default:
                    Debug.Log("cant position " + _objects.Count + " on screen");
                    objperformCoordinates = DummiesFor6;
                    break;
            }

            // Creates one card per slot, capped by both the slot count and the object count. For
            // example, 8 objects on the six-slot layout give 6 cards, and the last 2 objects are
            // not placed.
            for(int i = 0; i < Mathf.Min(objperformCoordinates.childCount, _objects.Count); i++)
            {
                Transform dummy = objperformCoordinates.GetChild(i);
                
                var card = Instantiate(_cardPrefab);
                LuckyDeepCard component = card.GetComponent<LuckyDeepCard>();
                card.name = "Card_" + (i + 1);
                card.transform.parent = dummy;
                card.transform.localPosition = Vector3.zero;
                card.transform.localRotation = Quaternion.identity;
                card.transform.localScale = Vector3.one;
                
                component.ApplyObject(_objects[i], i);
                card.SetActive(true);
                // _cards is not cleared here, so a second call adds a further set of cards.
                _cards.Add(component, _objects[i]);
            }
            _spawnedCards = true;
        }
        
        public IEnumerator WaitCardsSpawn()
        {
            while (!_spawnedCards)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Loops until a tap lands on a card whose Selected is still false. A tap on a card that is
        /// already selected plays the passive sound and starts a new wait. The tappables query is a
        /// lazy LINQ projection over the card keys.
        /// </summary>
        public IEnumerator WaitCardsClick()
        {
            IEnumerable<Tappable> tappables = _cards.Keys.Select(luckyDeepCard => luckyDeepCard.Tappable);

            bool success = false;
            Tappable tp = null;
            while (!success)
            {
                var waiter = new WaitForTappableClick(tappables, true);
                yield return waiter;
                tp = waiter.Current;
                var card = tp.GetComponent<LuckyDeepCard>();
                if (!card.Selected)
                {
                    success = true;
                    LastClickedCard = card;
                    LastClickedObject = _cards[LastClickedCard];
                }
                else
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/card_games_passive_card_tapped");
                }
            }
        }

        public LuckyDeepCard GetObjectCard(InteractiveObject obj)
        {
            // Matches by WordID rather than by reference and returns the first card whose object
            // has the same word, or null if none does.
            return _cards.Where(pair => pair.Value.WordID == obj.WordID).Select(pair => pair.Key).FirstOrDefault();
        }
        
        public float GetCardsIdleTime()
        {
            // The float overload of Random.Range includes both ends, so the defaults give values
            // from 2 to 4 seconds.
            return Random.Range(_minIdleTime, _maxIdleTime);
        }

        public IEnumerable<LuckyDeepCard> Cards
        {
            get { return _cards.Keys; }
        }

        public float StartCardsSequenceDelay
        {
            get { return _startCardsSequenceDelay; }
        }


        public void PlayTapSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_active_card_tapped");
        }

        public void PlayWrongTapSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_passive_card_tapped");
        }

        public void PlayCardBackOnTableSound()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/card_games_card_back_on_table");
        }
    }
}

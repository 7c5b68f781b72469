/*
 * StartMinigame hides this screen through its animator trigger, picks a basket type from the tile
 * or defaults to Medium, and sends a PandaGameStart analytics event. It then waits for the scene's
 * feeding game to finish and destroys this object. FoodBasketData pairs a basket object with its
 * type and a price that defaults to 1.
 */
using System.Collections;
using UnityEngine;
using Dramevio;
using UnityEngine.UI;
using System;
using Dramevio.Core;

namespace Dramevio.PreSchool
{
    public class PandaMetascreenController : MonoBehaviour
    {
        public class FoodBasketData
        {
            public GameObject Basket;

            public FeeadingMiniGameScene.BasketType Type;

            public int Price = 1;
        }

        [SerializeField] FeeadingMiniGameScene _scene;

        public IEnumerator StartMinigame(FoodTile tile = null)
        {
            GetComponent<Animator>().SetTrigger("hide_and_destroy");
            FeeadingMiniGameScene.BasketType type = tile == null ? FeeadingMiniGameScene.BasketType.Medium : tile.Data.Type;

            string eventName = "PandaGameStart";
            AnalyticsService.SendEvent(eventName,
                                       new System.Collections.Generic.Dictionary<string, object>
                                       {
                                           { "Package", type }
                                       });

            // The nested game coroutine is started on this component, so destroying the object any
            // earlier would stop it. Destroy therefore runs only after the game coroutine
            // completes.
            yield return StartCoroutine(_scene.StartFeedingGame(type));

            Destroy(gameObject);
        }
    }
}

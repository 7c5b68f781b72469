using System.Collections;
using UnityEngine;
using Dramevio;
using Dramevio.Data;
using Dramevio.Data.TimeTracker;
using Dramevio.Logic;
using Dramevio.Logic.LevelPasser;
using Dramevio.Logic.Modules.Coloring;
using Dramevio.UI;
using Dramevio.UI.Banks;
using Dramevio.UI.Popups;
using UnityEngine.UI;
using System;
using Dramevio.Core;
using Dramevio.Data.Inventory;
using Dramevio.Data.Billing;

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

            yield return StartCoroutine(_scene.StartFeedingGame(type));

            Destroy(gameObject);
        }
    }
}

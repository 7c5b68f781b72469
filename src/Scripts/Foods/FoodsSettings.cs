/*
 * ScriptableObject table of per-food settings, reached through a lazily created singleton. The
 * first access to Instance loads the "FoodsSettings" resource and keeps a runtime copy.
 * GetAvailableFood unlocks a prefab ID once its topic has more than two stars. GetReaction turns
 * five integer weights into a weighted random pick.
 */
using Dramevio.PreSchool.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static FeeadingMiniGameScene;

public class FoodsSettings : ScriptableObject
{
    [SerializeField]
    List<FoodSettings> _foods;
    static FoodsSettings _instance;
    public static FoodsSettings Instance
    {
        get
        {
            // The copy is created on first access, so runtime changes never touch the asset.
            return _instance ?? (_instance = Load());
        }
    }

    private static FoodsSettings Load()
    {
        return Instantiate(Resources.Load<FoodsSettings>("FoodsSettings")) as FoodsSettings;
    }

    [Serializable]
    public struct FoodSettings
    {
        public string prefabID;
        public int unlockingTopicNumber;
        public FoodTypes foodType;
        public int chenceDecline;
        public int chenceLike;
        public int chenceStrongLike;
        public int chenceDislike;
        public int chenceStrongDislike;
    }

    public enum FoodTypes
    {
        Pear, Grapes, Orange, Apple, Watermelon, Banana, Eggplant, Meat, Pumpkin, Potato, Carrot, Peanuts, Tomato, Onion,
        Candy, Lollipop, Nuts, Cake, Biscuit
    }

    public bool IsExist(FoodTypes food)
    {
        return _foods.Any((f) => f.foodType == food);
    }

    public List<string> GetAvailableFood(List<Dramevio.PreSchool.Model.MapTopicModel> topics)
    {
        var availableFood = new List<string>();
        foreach(var settings in _foods)
        {
            // Checks the index first. With unlockingTopicNumber 2, at least three topics must
            // exist and topics[2] needs 3 or more stars.
            if (topics.Count > settings.unlockingTopicNumber && topics[settings.unlockingTopicNumber].Stars > 2)
            {
                availableFood.Add(settings.prefabID);
            }
        }
        return availableFood;
    }

    public Reactions GetReaction(FoodTypes food)
    {
        // With no matching entry, Find returns a zeroed struct, the list stays empty, and the
        // indexing below throws.
        var foodSettings = _foods.Find(f=>f.foodType == food);
        var chanses = new List<Reactions>();

        // Each weight adds that many entries. Decline 1 and Like 3 give four entries, so Like
        // comes up three times in four.
        for (int i = 0; i < foodSettings.chenceDecline; i++)
            chanses.Add(Reactions.Decline);

        for (int i = 0; i < foodSettings.chenceStrongDislike; i++)
            chanses.Add(Reactions.StrongDislike);

        for (int i = 0; i < foodSettings.chenceDislike; i++)
            chanses.Add(Reactions.Dislike);

        for (int i = 0; i < foodSettings.chenceLike; i++)
            chanses.Add(Reactions.Like);

        for (int i = 0; i < foodSettings.chenceStrongLike; i++)
            chanses.Add(Reactions.StrongLike);


        // The integer overload excludes its maximum, so every entry can be chosen.
        return chanses[UnityEngine.Random.Range(0, chanses.Count)];
    }
}

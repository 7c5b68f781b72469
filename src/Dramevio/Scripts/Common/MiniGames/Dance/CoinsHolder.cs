/*
 * Holds a list of coins and launches them one at a time, always picking the lowest one in world
 * space.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinsHolder : MonoBehaviour
{
    [SerializeField]
    List<CoinController> _coins = null;

    /// <summary>
    /// Picks the coin with the smallest world y, starts its flight and removes it from the list. On
    /// a tie the earlier coin is kept; an empty list throws on the first index.
    /// </summary>
    public void FlyNext()
    {
        CoinController next = _coins[0];

        foreach (var coin in _coins)
        {
            Vector3 p = coin.transform.position;
            if (p.y < next.transform.position.y)
            {                
                next = coin;
            }
        }

        next.StartFly();
        _coins.Remove(next);
    }

}

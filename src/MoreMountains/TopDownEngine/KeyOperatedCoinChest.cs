/*
 * Unlocks a chest that spills a random coin amount from 50 to 160 inclusive. The amount is split
 * greedily into four denominations, and the coins are spawned from the level's pool around
 * coinroot.
 */
using UnityEngine;
using MoreMountains.Tools;
using System.Collections.Generic;

namespace MoreMountains.TopDownEngine
{
	public class KeyOperatedCoinChest : KeyOperatedChest 
	{
        public Transform coinroot;
        public float xRange = 1.75f;
        public float yRange = 0.9f;
        protected int coin;
        protected List<PickableItem> coins;              

        public override void UnlockChest()
        {
            base.UnlockChest();
            coin = UnityEngine.Random.Range(50, 161);
            int[] value = new int[4];

            // Works from the largest denomination down: each step takes as many Coin_Values[n]
            // coins as fit and carries the remainder to the next.
            value[3] = coin / GameConstants.Coin_Values[3];
            coin -= GameConstants.Coin_Values[3] * value[3];

            value[2] = coin / GameConstants.Coin_Values[2];
            coin -= GameConstants.Coin_Values[2] * value[2];

            value[1] = coin / GameConstants.Coin_Values[1];
            coin -= GameConstants.Coin_Values[1] * value[1];

            // Any remainder left after the smallest denomination spawns no coin.
            value[0] = coin / GameConstants.Coin_Values[0];

            coins = new List<PickableItem>();

            for (int i = 0; i < value.Length; i++)
            {
                for (int j = 0; j < value[i]; j++)
                {
                    // Prefab i is spawned value[i] times, so each count is paired with the prefab
                    // at the same index.
                    Transform newCoin = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.CoinPrefabs[i]);
                    // Each coin is scattered at random within xRange and yRange of coinroot.
                    newCoin.position = coinroot.position + new Vector3(UnityEngine.Random.Range(-xRange, xRange), UnityEngine.Random.Range(-yRange, yRange));
                    // Parenting to coinroot keeps the spawned coins grouped under the chest.
                    newCoin.SetParent(coinroot);
                    coins.Add(newCoin.GetComponent<PickableItem>());
                }
            }         
        }

    }
}

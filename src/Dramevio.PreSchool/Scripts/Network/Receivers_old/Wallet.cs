using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class Wallet
    {
        public const int STARS_WALLET_TYPE = 1;

        private static Wallet _instance;

        public static Wallet Instance
        {
            get { return _instance ?? (_instance = new Wallet()); }
        }

        public event Action BalanceChanged;

        public int StarsActual { get; private set; }

        public int Stars
        {
            get { return StarsActual; }
        }

        public void SetBalance(int stars)
        {
            StarsActual = stars;
            if (BalanceChanged != null)
            {
                BalanceChanged();
            }
        }

        public void Dump()
        {
            Debug.Log("Wallet: " + StarsActual + " stars");
        }
    }
}

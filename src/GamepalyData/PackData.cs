/*
 * Keeps a pack's name and three costs, each stored as an offset, scaled value with a random digit
 * added. Each getter reverses the arithmetic so callers see the plain number.
 */
using UnityEngine;

namespace GamepalyData
{
    [System.Serializable]
    public struct PackData
    {
        public string name;
        [SerializeField]
        private int giftCoin;
        [SerializeField]
        private int starCost;
        [SerializeField]
        private int coinCost;

        /// <summary>
        /// Setting 5 stores (5 + 13) * 10 + r with r from 1 to 9, for example 183. The getter
        /// returns 183 / 10 - 13 = 5, because integer division drops r.
        /// </summary>
        public int CoinCost { get {
                int self = coinCost / 10;
                self = self - 13;
                return self;
            } set {
                int self = value + 13;
                self *= 10;
                self = Random.Range(1, 10) + self;
                coinCost = self;
            } }

        public int StarCost { get
            {
                int self = starCost / 10;
                self = self - 73;
                return self;
            }
            set
            {
                int self = value + 73;
                self *= 10;
                self = Random.Range(1, 10) + self;
                starCost = self;
            }
        }

        public int GiftCoin { get
            {
                int self = giftCoin / 10;
                self = self - 41;
                return self;
            }
            set
            {
                int self = value + 41;
                self *= 10;
                self = Random.Range(1, 10) + self;
                giftCoin = self;
            }
        }

        /// <summary>
        /// These stored values read back as 0 through all three getters, for example 412 / 10 - 41
        /// = 0.
        /// </summary>
        public PackData(string name = "")
        {
            giftCoin = 412;
            starCost = 736;
            coinCost = 137;
            this.name = name;
        }
    }
}

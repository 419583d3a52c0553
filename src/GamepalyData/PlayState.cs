/*
 * Serializable record of one table's boolean state flags and a date.
 */
using System;
using UnityEngine;


namespace GamepalyData
{
    [System.Serializable]
    public class PlayState
    {
        public int tableId;
        public bool[] state;
        public DateTime date;

        /// <summary>
        /// state stays null and date stays default(DateTime).
        /// </summary>
        public PlayState(int tableId)
        {
            this.tableId = tableId;
        }

        public PlayState(int tableId, bool[] state, DateTime date)
        {
            this.tableId = tableId;
            this.state = state;
            this.date = date;
        }
    }
}

/*
 * Holds the PlayState of each table for one app, keyed by table id. SetTableState stores or
 * updates entries. GetTableState reads them and never stores anything, so a fresh default state
 * for an unknown table is lost unless it is passed back to SetTableState.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GamepalyData
{
    [System.Serializable]
    public class MetaPlayState
    {
        public int appId;
        private Dictionary<int, PlayState> playStateCollection;

        public MetaPlayState(int appId)
        {
            this.appId = appId;
            // The 12 is only an initial capacity.
            playStateCollection = new Dictionary<int, PlayState>(12);
        }

        /// <summary>
        /// For an unknown id this returns a new PlayState with null state that is not added to the
        /// collection.
        /// </summary>
        public PlayState GetTableState(int tableId)
        {
            PlayState tableState;
            if (!playStateCollection.TryGetValue(tableId, out tableState))
            {
                tableState = new PlayState(tableId);
            }
            return tableState;
        }

        /// <summary>
        /// An existing entry keeps its object and receives the incoming state array and date by
        /// reference. A new id stores the caller's object itself, so later changes to that object
        /// show up here.
        /// </summary>
        public void SetTableState(PlayState playState)
        {
            PlayState tableStateTemp = null;
            if (playStateCollection.TryGetValue(playState.tableId, out tableStateTemp))
            {
                tableStateTemp.state = playState.state;
                tableStateTemp.date = playState.date;
            }
            else
            {
                playStateCollection.Add(playState.tableId, playState);
            }
        }

        public PlayState[] ToArray()
        {
            return playStateCollection.Values.ToArray();
        }
    }

}

/*
 * Holds the save data. It keeps per-table progress in TableSaveData entries keyed by a short table
 * id, and per-pack progress in PackState entries keyed by pack name. The constructor seeds one
 * PackState for each pack in the given list, and the pack methods look entries up by name.
 * IncreaseTableCount, ChangeCategoryState, GetPackState(string) and SetCompleteCount need a name
 * that already exists, which IsPackExist can check, because a failed lookup leaves the local
 * variable null.
 */
using UnityEngine;
using System.Collections.Generic;

using System;


namespace GamepalyData
{
    [System.Serializable]
    public class SaveGame
    {
        public Dictionary<short, TableSaveData> tableSave;
        private Dictionary<string, PackState> packState;
        public int lastLockPack;
        public int appId;
        

        /// <summary>
        /// packData must hold at least one element with unique names, since index 0 is read
        /// directly and Dictionary.Add throws on a duplicate name. The first pack starts with
        /// stateValue 10 and every other pack starts at 0.
        /// </summary>
        public SaveGame(PackData[] packData, int appId)
        {
            tableSave = new Dictionary<short, TableSaveData>();
            packState = new Dictionary<string, PackState>(packData.Length);
            packState.Add(packData[0].name, new PackState(10, 0));


            for (int i = 1; i < packData.Length; i++)
            {
                packState.Add(packData[i].name, new PackState(0, 0));
            }

            lastLockPack = 1;
            this.appId = appId;
        }

        /// <summary>
        /// Unlike a read-only lookup, a first access creates an empty TableSaveData and stores it,
        /// so the returned object can be changed in place.
        /// </summary>
        public TableSaveData GetTableSave(short tableId)
        {
            TableSaveData tableSaveQ = null;
            if (!tableSave.TryGetValue(tableId, out tableSaveQ))
            {
                tableSaveQ = new TableSaveData();
                tableSave.Add(tableId, tableSaveQ);
            }
            return tableSaveQ;
        }


        /// <summary>
        /// Increments the stored PackState in place and returns the new count, for example 3
        /// becomes 4.
        /// </summary>
        public int IncreaseTableCount(string categoryName)
        {
            PackState packStateQ;
            packState.TryGetValue(categoryName, out packStateQ);
            packStateQ.solvedTableCount++;
            return packStateQ.solvedTableCount;
        }


        /// <summary>
        /// The cast to short keeps only the low 16 bits of stateValue.
        /// </summary>
        public void ChangeCategoryState(int stateValue, string categoryName)
        {
            PackState packStateQ;
            packState.TryGetValue(categoryName, out packStateQ);
            packStateQ.stateValue = (short)stateValue;
        }

        
        public short GetPackState(string categoryName)
        {
            PackState packStateQ;
            packState.TryGetValue(categoryName, out packStateQ);
            return packStateQ.stateValue;
        }
        /// <summary>
        /// Returns the live dictionary, so callers can change pack states directly.
        /// </summary>
        public Dictionary<string, PackState> GetPackState()
        {
            return packState;
        }

        /// <summary>
        /// Dictionary.Add throws if the name is already present.
        /// </summary>
        public void AddNewPack(string categoryName)
        {
            packState.Add(categoryName, new PackState(0, 0));
        }

        public int PackCount
        {
            get { return packState.Count; }
        }

        public bool IsPackExist(String packName)
        {
            return packState.ContainsKey(packName);
        }

        /// <summary>
        /// Overwrites the solved count rather than adding to it.
        /// </summary>
        public void SetCompleteCount(int completeCount, String packName)
        {
            PackState packStateQ = null;
            packState.TryGetValue(packName, out packStateQ);
            packStateQ.solvedTableCount = (short)completeCount;
        }
    }


    [System.Serializable]
    public class PackState
    {
        public short stateValue;
        public short solvedTableCount;

        public PackState(short stateValue, short solvedTableCount)
        {
            this.stateValue = stateValue;
            this.solvedTableCount = solvedTableCount;
        }
    }


    /// <summary>
    /// Fixed-size progress for one table: 20 button flags, 7 question flags and 7 hint values.
    /// </summary>
    [System.Serializable]
    public class TableSaveData
    {
        public bool[] buttonState;
        public bool[] questionState;
        public short[] hintStatus;


        public TableSaveData()
        {
            buttonState = new bool[20];
            questionState = new bool[7];
            hintStatus = new short[7];
        }

        /// <summary>
        /// Clears the button and question flags but keeps hintStatus, so hint progress survives a
        /// reset.
        /// </summary>
        public void Reset()
        {
            buttonState = new bool[20];
            questionState = new bool[7];
        }


        public void CompleteButton()
        {
            for (int i = 0; i < buttonState.Length; i++)
            {
                buttonState[i] = true;
            }
        }

    }
}

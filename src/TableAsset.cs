/*
 * Keeps table content keyed by table id. Unity's serialization callbacks copy the dictionary into
 * parallel arrays before saving and rebuild it from those arrays after loading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GamepalyData;

public class TableAsset: ScriptableObject, ISerializationCallbackReceiver
{
    [SerializeField]
    public Dictionary<int,TableAssetData> tableData;
    // Unity does not serialize a Dictionary, so its keys and values are kept in these arrays.
    [SerializeField]
    private int[] tableId;
    [SerializeField]
    private TableAssetData[] tableValue;

    /// <summary>
    /// A null dictionary leaves the previous arrays in place, so they are saved again unchanged.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (tableData != null)
        {
            tableId = tableData.Keys.ToArray();
            tableValue = tableData.Values.ToArray();
        }
    }

    /// <summary>
    /// tableValue is read at each tableId index, so both arrays must be the same length. A repeated
    /// id keeps the last value, because the indexer overwrites.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if (tableId != null)
        {
            tableData = new Dictionary<int, TableAssetData>(tableId.Length);
            for (int i = 0; i < tableId.Length; i++)
            {
                tableData[tableId[i]] = tableValue[i];
            }
        }
    }

    /// <summary>
    /// Stores the given dictionary itself, so later changes made by the caller are saved too.
    /// </summary>
    public void Initilize(Dictionary<int, TableAssetData> T)
    {
        tableData = T;
    }

    public void Initilize(TableData[] T)
    {
    }

    private string[] ConvertOption(string[,] input)
    {
        int row = input.GetLength(0);
        int column = input.GetLength(1);
        string[] resu = new string[(row * column)];
        for (int j = 0; j < row; j++)
        {
            for (int i = 0; i < column; i++)
            {
                resu[(j * column) + i] = input[j, i];
            }
        }
        return resu;
    }

}

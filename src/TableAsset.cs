using System.Collections.Generic;
using UnityEngine;
using GamepalyData;

public class TableAsset: ScriptableObject
{
    [SerializeField]
    public Dictionary<int,TableAssetData> tableData;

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

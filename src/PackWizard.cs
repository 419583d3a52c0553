/*
 * Stores free and new pack numbers shifted to zero-based form and gives them back one-based for
 * editor display. SetFreePack([1, 3]) stores [0, 2], and GetFreePackForEditor then returns [1, 3].
 */
using UnityEngine;

public class PackWizard : ScriptableObject
{
    public int[] freePack;
    public int[] newPack;
    /// <summary>
    /// Each call replaces the array instead of adding to it.
    /// </summary>
    public void SetFreePack (int[] freePackList)
    {
        freePack = new int[freePackList.Length];
        for (int i = 0; i < freePackList.Length; i++)
        {
            freePack[i] = freePackList[i] - 1;
        }
    }

    public void SetNewPack(int[] newPackList)
    {
        newPack = new int[newPackList.Length];
        for (int i = 0; i < newPackList.Length; i++)
        {
            newPack[i] = newPackList[i] - 1;
        }
    }

    /// <summary>
    /// Each call returns a new array, so editing it does not change the stored values.
    /// </summary>
    public int[] GetFreePackForEditor()
    {
        int[] result = new int[freePack.Length];
        for (int i = 0; i < freePack.Length; i++)
        {
            result[i] = freePack[i] + 1;
        }
        return result;
    }

    public int[] GetNewPackForEditor()
    {
        int[] result = new int[newPack.Length];
        for (int i = 0; i < newPack.Length; i++)
        {
            result[i] = newPack[i] + 1;
        }
        return result;
    }
}

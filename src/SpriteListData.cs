/*
 * Loads a sprite list asset from Resources by group number.
 */
using UnityEngine;
using UnityEngine.U2D;

public class SpriteListData : ScriptableObject
{
    public Sprite[] spriteList;

    /// <summary>
    /// Group 3 loads "SpriteData/SpriteList3". Resources.Load returns null if no such asset exists.
    /// </summary>
    public static SpriteListData Load(int groupId) {
        string fileName = string.Format("SpriteData/SpriteList{0}", groupId);
        return Resources.Load<SpriteListData>(fileName);
    }
}

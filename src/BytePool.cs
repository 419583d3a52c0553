using UnityEngine;

/// <summary>
/// Asset that holds raw data bytes.
/// </summary>
public class BytePool : ScriptableObject
{
    public byte[] bytes;
}

/*
 * ScriptableObject asset that holds the list of pack definitions.
 */
using UnityEngine;
using GamepalyData;

public class PackAsset : ScriptableObject
{
	public PackData[] packData;
}

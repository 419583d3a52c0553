/*
 * Holds prefab references set in the Unity inspector; Gameplay builds its question rows and
 * keyboard buttons from QuestionPrefab and gameButtonPrefab.
 */
using UnityEngine;

[System.Serializable]
public class Prefabs
{
    public GameObject buttonPrefab;
    public GameObject QuestionPrefab;
    public GameObject gameButtonPrefab;
    public GameObject menuButton;
    public GameObject categoryButtonPrefab;
    public GameObject tableButtonPrefab;
    public GameObject topBoardPrefab;
    public GameObject defualtBoardPrefab;
    public GameObject newPanelPrefab;
    public GameObject badgeObj;
}

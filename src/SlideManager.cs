/*
 * Loads sprite group 1, 2 or 3 with SpriteListData.Load and hands its sprite list and the callback
 * to the slide menu. Initialize hides the menu, and Activation reports the menu's state rather
 * than this object's.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The three one-way tutorials, shown through the slide menu from Resources/SpriteData.
/// </summary>
public class SlideManager : MonoBehaviour
{
    [SerializeField]
    private SlideMenu slideMenu;

    public bool Activation
    {
        get { return slideMenu.Activation; }
    }

    public void Initialize()
    {
        slideMenu.Activation = false;
    }

    public void ShowToturial1(UnityAction onDone)
    {
        ShowToturial(1, onDone);
    }
    public void ShowToturial2(UnityAction onDone)
    {
        ShowToturial(2, onDone);
    }
    public void ShowToturial3(UnityAction onDone)
    {
        ShowToturial(3, onDone);
    }

    private void ShowToturial(int groupId, UnityAction onDone)
    {
        slideMenu.SetOnWaySlider(SpriteListData.Load(groupId).spriteList, onDone);
    }
}

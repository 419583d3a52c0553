/*
 * One row of a player ranking with an avatar, a name line carrying the rank, and a star count.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerBoard : MonoBehaviour
{
    [SerializeField]
    private Image avatar;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text starText;

    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void Initilize(Transform parent)
    {
        // Passing false keeps the row's local position and scale relative to the new parent.
        transform.SetParent(parent, false);
    }
    public void SetData(int rank, string name, int star, int fontSize, Sprite avatarSprit, Color color)
    {
        avatar.sprite = avatarSprit;
        playerName.color = color;
        playerName.fontSize = fontSize;
        // The name comes first, then a dot and the rank: rank 3 gives the converted name followed
        // by " .3".
        playerName.text = string.Format("{1} .{0}", rank, name.faConvert());
        starText.text = System.Convert.ToString(star);
    }
    public int GetFontSize
    {
        get { return playerName.fontSize; }
    }
    public void SetAvatar(Sprite newSprite, int fontSize, Color color)
    {
        avatar.sprite = newSprite;
        playerName.fontSize = fontSize;
        playerName.color = color;
    }
}

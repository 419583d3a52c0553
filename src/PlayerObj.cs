/// <summary>
/// One leaderboard row as the server sends it.
/// </summary>
public class PlayerObj
{
    public int rank;
    public string name;
    public int score;
}

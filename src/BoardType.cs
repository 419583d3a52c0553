/// <summary>
/// The order is the leaderboard's tab index.
/// </summary>
public enum BoardType { Main, Month, Weakly }

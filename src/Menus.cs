/// <summary>
/// Values in declared order: Main is 0, Leaderborad 5.
/// </summary>
public enum Menus { Main, ChooseTable, Gamplay, Hint, Purchase, Leaderborad }

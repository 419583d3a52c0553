/// <summary>
/// Enumerates add kinds; VIDEO_PLAY is the only value declared.
/// </summary>
public enum AddType { VIDEO_PLAY }

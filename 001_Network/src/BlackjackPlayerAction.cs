/// <summary>
/// Each action except None is a distinct bit, so several can be OR-ed into one long mask.
/// </summary>
public enum BlackjackPlayerAction : long
{
    None            = 0L,
    Bet             = 1L,
    Surrender       = 1L << 1,
    Stand           = 1L << 2,
    Hit             = 1L << 3,
    Double          = 1L << 4,
    Split           = 1L << 5,
    Insurance       = 1L << 6,
    Waiting         = 1L << 8
}

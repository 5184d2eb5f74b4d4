/// <summary>
/// States a blackjack hand can be in, implicitly numbered from NONE at zero.
/// </summary>
public enum BlackjackHandState
{
    NONE,
    PLAYING,
    DRAW,
    BUST,
    WIN,
    LOSE,
    BJ,
    SEVENS,
    BJ_ROYAL
}

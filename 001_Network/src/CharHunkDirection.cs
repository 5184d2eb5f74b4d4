/// <summary>
/// Direction classes for runs of text characters, numbered 0 to 4.
/// </summary>
public enum CharHunkDirection
{
    LeftToRight = 0,
    RightToLeft = 1,
    Neutral = 2,
    Weak = 3,
    Paired = 4
};

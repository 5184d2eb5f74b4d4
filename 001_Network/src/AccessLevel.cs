/// <summary>
/// Permission levels ordered by value, from None at 0 to Admin at 3.
/// </summary>
public enum AccessLevel
{
    None = 0, User = 1, Moderator = 2, Admin = 3
};

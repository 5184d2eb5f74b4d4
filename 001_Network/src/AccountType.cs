/// <summary>
/// Codes for the account kinds a player may use; values are not consecutive.
/// </summary>
public enum AccountType
{
    Roulette = 0,
    Facebook = 1,
    Web = 5,
    Guest = 100,
    Tango = 11,
    Vk = 3,
    Odnoklassniki = 12,
    QQ = 20,
    Yahoo = 30
}

/// <summary>
/// Login state of the account.
/// </summary>
public enum AccountStatus
{
    /// <summary>
    /// Отключен от сервера. Авторизационный токен не действителен
    /// </summary>
    Disconnect = 0,
    /// <summary>
    /// Успешно залогинен. Авторизационный токен действителен.
    /// </summary>
    Logged = 1
};

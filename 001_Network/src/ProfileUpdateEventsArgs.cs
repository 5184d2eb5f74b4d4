using System;

/// <summary>
/// Аргументы для события - обновление профиля в аккаунте пользователя.
/// </summary>
public class ProfileUpdateEventsArgs : EventArgs
{
    /// <summary>
    /// Конструктор экземпляра.
    /// </summary>
    /// <param name="_Profile">Профиль пользователя.</param>
    public ProfileUpdateEventsArgs(PlayerInfo _Profile)
    {
        Profile = _Profile;
    }

    /// <summary>
    /// Получает профиль пользователя.
    /// </summary>
    public PlayerInfo Profile { get; private set; }
}

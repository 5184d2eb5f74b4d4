using System;

/// <summary>
/// Событие об изменении баланса на счете игрока
/// </summary>
public class BalanceUpdateEventsArgs : EventArgs {
    /// <summary>
    /// Конструктор объекта событий с указанием сообщения о новом балансе
    /// </summary>
    public BalanceUpdateEventsArgs(double _Amount) {
        // This is the new total balance, not the change to it.
        Amount = _Amount;
    }

    /// <summary>
    /// Новый баланс на счете игрока
    /// </summary>
    public double Amount { get; private set; }
}

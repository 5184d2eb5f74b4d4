public enum ServerEventType
{
	/// <summary>
	/// Comments below describe each event; NotLoggable events are not copied into error logs.
	/// </summary>
	None = 0
	, Friends			// Список друзей добавленных пользователем
	, Achievements		// Список выполненных достижений
	, Chips				// Запрос отображения пополнения игровой валюты
	, Gifts				// Трансляция о получении подарка
	, Other				// Прочие события
	, AllEvents			// Запрос вывода списка всего доступного контента
	, NotLoggable		// Неуказанное события (которые не копируем в логи ошибок)
	, Message			// Входящие сообщения
};

using System;
using System.Xml.Linq;

/// <summary>
/// Осуществляет оповещение заинтересованных объектов о происходящих в игре событиях
/// </summary>
public abstract class GameEventArgs : EventArgs, IComparable<GameEventArgs> {
    /// <summary>
    /// Создает класс событий
    /// </summary>
    public GameEventArgs() {
        Timestamp = DateTime.Now;
    }

    /// <summary>
    /// Создает класс GameEventArgs
    /// </summary>
    /// <param name="_TableID">ID стола, в котором возникло событие</param>
    public GameEventArgs(UInt64 _TableID) : this() {
        TableID = _TableID;
    }

    /// <summary>
    /// Создает новый объект события, используя XML-данные пакета
    /// </summary>
    public GameEventArgs(XContainer _Node) : this() {
        // The table ID comes from the DESKID attribute of the /R/R element of the packet.
        TableID = _Node.SelectSingleElement("/R/R").GetULongAttr("DESKID");
    }

    /// <summary>
    /// Создает новый объект события, используя существующий объект
    /// </summary>
    public GameEventArgs(GameEventArgs _Original) {
        TableID = _Original.TableID;
        Timestamp = _Original.Timestamp;
        Replay = _Original.Replay;
        Id = _Original.Id;
    }

    /// <summary>
    /// Отметка времени, указывающая когда данное событие произошло
    /// </summary>
    public DateTime Timestamp { get; protected set; }

    /// <summary>
    /// ID стола, в котором случилось событие
    /// </summary>
    public UInt64 TableID { get; protected set; }

    /// <summary>
    /// Флаг, указывающий что это старое событие, которое было
    /// послано сервером, когда мы восстановительное соединение
    /// с сервером.
    /// </summary>
    public bool Replay { get; set; }

    /// <summary>
    /// Unique event ID
    /// </summary>
    public UInt64 Id { get; protected set; }

    /// <summary>
    /// Вызывает обработчики события
    /// </summary>
    public virtual void Invoke() {}

    /// <summary>
    /// Клонирует существующий объект события
    /// </summary>
    public virtual GameEventArgs Clone() {
        // Subclasses that must be copied have to override this, or they get null back.
        Print.LogError("Cannot clone " + this.GetType());
        return null;
    }

    public int CompareTo(GameEventArgs _Args) {
        // A null argument sorts before any event.
        if (_Args == null)
            return 1;

        // Events with equal timestamps compare as equal, so their order after sorting is not
        // fixed.
        return this.Timestamp.CompareTo(_Args.Timestamp);
    }
}

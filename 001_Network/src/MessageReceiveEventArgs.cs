using System.Xml.Serialization;
/// <summary>
/// Параметры события сообщения для модального диалога.
/// </summary>
public class MessageReceiveEventArgs : ServerEventArgs
{
    /// <summary>
    /// Parameterless constructor for XML deserialization.
    /// </summary>
    public MessageReceiveEventArgs()
    {

    }

    /// <summary>
    /// The event date is taken from the message, so _Message must not be null.
    /// </summary>
    public MessageReceiveEventArgs(bool _Offline, ulong _ID, Message _Message)
        : base(_Offline, _Message.Date, _ID)
    {
        Message = _Message;
    }

    /// <summary>
    /// Тип события
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Message; }
    }

    /// <summary>
    /// Параметры сообщения.
    /// </summary>
    public Message Message { get; set; }
}

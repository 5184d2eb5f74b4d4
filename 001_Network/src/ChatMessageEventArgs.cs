using System;
using UnityEngine;

/// <summary>
/// Событие поступления сообщения из чата
/// </summary>
public class ChatMessageEventArgs : GameEventArgs {

    /// <summary>
    /// Конструктор
    /// </summary>
    public ChatMessageEventArgs(UInt64 _TableID, ChatText _Text)
        : base(_TableID) {
        // The text is kept by reference; the copy constructor shares it and does not duplicate it.
        Text = _Text;
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    public ChatMessageEventArgs(ChatMessageEventArgs _Original)
        : base(_Original) {
        Text = _Original.Text;
    }

    /// <summary>
    /// Текст, содержащийся в сообщении
    /// </summary>
    public ChatText Text { get; private set; }

    /// <summary>
    /// Создает копию, требуется для обработки данного события на уровне GameEventArgs
    /// </summary>
    public override GameEventArgs Clone() {
        return new ChatMessageEventArgs(this);
    }

    /// <summary>
    /// Вызываем обработчики события
    /// </summary>
    public override void Invoke() {
        // Sends the event through EventSink's chat channel.
        EventSink.InvokeChatMessage(this);
    }
}

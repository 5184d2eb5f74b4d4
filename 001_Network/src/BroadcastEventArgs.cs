using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Событие, содержащее широковещательное сообщение сервера
/// </summary>
public class BroadcastEventArgs : ServerEventArgs {
    /// <summary>
    /// Конструктор по умолчанию (используется для сериализации)
    /// </summary>
    public BroadcastEventArgs() {}

    /// <summary>
    /// Создает событие
    /// </summary>
    public BroadcastEventArgs(bool _Offline, String _Message) : base(_Offline) {
        Message = _Message;
    }

    /// <summary>
    /// Тип серверного события
    /// </summary>
    [XmlIgnore]
    public override ServerEventType Type {
        get { return ServerEventType.NotLoggable; }
    }

    /// <summary>
    /// Сообщение сервера
    /// </summary>
    public String Message { get; set; }

    /// <summary>
    /// Создает контент события
    /// </summary>
    /// <param name="_Group">Родительская группа</param>
    /// <param name="_Rect">Позиция, которую должен занимать контент</param>
    /// <param name="_Style">Стиль, в котором должен быть отображен контент</param>
    /// <returns>Объект, соответствующий контенту</returns>
    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style) {
        // Deleted on display, so the broadcast is shown only once.
        DeleteEvent(null);

        if (_Style == UIContentStyle.Full) {
            UIDialogModal __Dialog = null;
            Action __Close = () => {
                if (__Dialog.IsNotNULL()) {
                    __Dialog.Remove(false);
                }
            };
            
            // A 700 by 100 modal dialog; both the OK button and the frame's close call the same
            // action, which checks for null because the dialog variable is set only after
            // Instantiate returns.
            return __Dialog = UIDialogModal.Instantiate(UIDialogModal.DEFAULT_ID, Account.instance.DialogHolder, new UISize(700, 100), (_DialogRect) => 
                UIWindowFrame.Create(null, "window", _DialogRect, (__Frame, __FrameRect) => {
                    var __Content = UITextPage.Create(__Frame, "content", __FrameRect, _Style, Language.Get("MESSAGES_EVENT_BROADCAST_TEXT"), Message, new[] { new UIContentButton() { Text = Language.Get("GENERAL_OK") } }, __Close);
                    return __Content.Rect;
                }, __Close), true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.Nothing, () => true, 3.0f);
        } else {
            // Other styles show the message inline with no button.
            return UITextPage.Create(_Group, "content", _Rect, _Style, Language.Get("MESSAGES_EVENT_BROADCAST_TEXT"), Message);
        }
    }
}

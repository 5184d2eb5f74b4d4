using System;
using System.Xml.Serialization;

/// <summary>
/// Событие, указывающее, что пользователь совершил некоторую покупку
/// </summary>
public class PurchaseEventArgs : EventArgs {
    /// <summary>
    /// Создает объект события, указывая ID продукта
    /// </summary>
    public PurchaseEventArgs(string _ProductID) {
        // The product ID is stored as given, with no check.
        ProductID = _ProductID;
    }

    /// <summary>
    /// ID приобретенного продукта
    /// </summary>
    public string ProductID { get; private set; }
}

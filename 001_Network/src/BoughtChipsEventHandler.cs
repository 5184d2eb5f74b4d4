/// <summary>
/// Callback signature for chip purchases; takes BoughtChipsEventArgs and returns nothing.
/// </summary>
public delegate void BoughtChipsEventHandler(BoughtChipsEventArgs _Args);

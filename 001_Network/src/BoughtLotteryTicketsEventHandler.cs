/// <summary>
/// Callback signature for lottery ticket purchases; takes BoughtLotteryTicketsEventArgs, returns
/// nothing.
/// </summary>
public delegate void BoughtLotteryTicketsEventHandler(BoughtLotteryTicketsEventArgs _Args);

/// <summary>
/// Callback signature for daily lottery events; takes EverydayLotteryEventArgs, returns nothing.
/// </summary>
public delegate void EverydayLotteryEventHandler(EverydayLotteryEventArgs _Args);

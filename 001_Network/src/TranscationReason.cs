/// <summary>
/// Transaction reasons with fixed values: PURCHASE 0, PURCHASE_BONUS 1, CASINO_BONUS 2.
/// </summary>
public enum TranscationReason
{
	PURCHASE = 0,
	PURCHASE_BONUS = 1,
	CASINO_BONUS = 2
}

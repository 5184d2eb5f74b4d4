/// <summary>
/// Push token states: Unknown has value 0, then None, Request and Exist.
/// </summary>
public enum PushTokenType
{
	Unknown,
	None,
	Request,
	Exist
}

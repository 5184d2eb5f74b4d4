/// <summary>
/// UI event sources Mouse, Keyboard and Touch, numbered 0 to 2.
/// </summary>
public enum UIEventSource
{
	Mouse,
	Keyboard,
	Touch,
};

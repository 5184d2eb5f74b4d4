/// <summary>
/// Keyboard types for input: Email, Password, Message and Text, numbered 0 to 3.
/// </summary>
public enum UIKeyboardType
{
	Email,
	Password,
	Message,
	Text,
}

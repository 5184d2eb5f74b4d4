// The game's façade over the native alert dialog: with no native dialog here the alert is logged and its OK button
// counts as pressed at once (alertButtonClickedEvent with the OK label), so the caller's flow goes on.
using System;

public static class NativeDialogController
{
	public static event Action<string> alertButtonClickedEvent;
	// Raised by a phone when the dialog is dismissed without a button; never here.
	public static event Action alertCancelledEvent;

	public static void ShowAlert(string _Title, string _Message, string _OkButton, string _CancelButton = null)
	{
		Print.Log(string.IsNullOrEmpty(_CancelButton)
			? $"Alert \"{_Title}\": {_Message} [{_OkButton}]"
			: $"Alert \"{_Title}\": {_Message} [{_OkButton}] [{_CancelButton}]");
		alertButtonClickedEvent?.Invoke(_OkButton);
	}
}

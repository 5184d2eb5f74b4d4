// The game's façade over the native photo chooser: this machine has no camera and no gallery, so taking a photo
// fails (the caller tells the user the picture cannot be loaded) and choosing one ends as a cancel (nothing picked).
using System;

public static class AndroidPhotoChooser
{
	public static event Action<string> PhotoChooserSuccess;
	public static event Action PhotoChooserFail;
	public static event Action PhotoChooserCancel;

	public static void TakePhoto(string _Name, string _UrlScheme)
	{
		Print.LogWarning("AndroidPhotoChooser: no camera");
		PhotoChooserFail?.Invoke();
	}

	public static void ChoosePhoto(string _Name, string _UrlScheme)
	{
		Print.Log("AndroidPhotoChooser: no gallery, nothing chosen");
		PhotoChooserCancel?.Invoke();
	}
}

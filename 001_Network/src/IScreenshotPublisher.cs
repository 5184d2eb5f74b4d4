/*
 * Uploads a Texture2D screenshot asynchronously through a string Promise, and exposes an upload
 * label.
 */
using Promises;
using UnityEngine;

public interface IScreenshotPublisher
{
	Promise<string> UploadScreenshot(Texture2D _Screenshot);
	string UploadScreenshotLabel { get; }
}

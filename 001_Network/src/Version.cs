/*
 * Refreshes a GUIText each frame with current time, bundle version and bundle date.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class Version : MonoBehaviour {
	void Update () {
        guiText.text = string.Format("{2}, {0} ({1})", HWUtils.getBundleVersion(), HWUtils.getBundleDate(), HWUtils.getTime().ToString("dd.MM.yyyy hh:mm:ss"));
    }
}

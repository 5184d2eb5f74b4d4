/*
 * Applies startup quality settings. On low-end hardware anisotropic filtering and anti-aliasing
 * are turned off; otherwise they are on, with 2 anti-aliasing samples. VSync is always turned off,
 * and each value is logged after it is set.
 */
using UnityEngine;

public class GameSettings
{
	public static void Init()
	{
		SetupAnisotropicFiltering();

		SetupAntiAliasing();

        QualitySettings.vSyncCount = 0;
        Print.Log("VSync: " + QualitySettings.vSyncCount);
	}

	private static void SetupAnisotropicFiltering()
	{
		QualitySettings.anisotropicFiltering = AppConfig.LOW_HARDWARE
			? AnisotropicFiltering.Disable
			: AnisotropicFiltering.Enable;
		Print.Log("AnisotropicFiltering: " + QualitySettings.anisotropicFiltering);
	}

	private static void SetupAntiAliasing()
	{
		QualitySettings.antiAliasing = AppConfig.LOW_HARDWARE
			? 0
			: 2;
		Print.Log("AntiAliasing: " + QualitySettings.antiAliasing);
	}
}

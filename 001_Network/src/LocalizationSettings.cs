/*
 * Asset holding sheet titles and the default language choice and code.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationSettings : ScriptableObject
{
	public string[] sheetTitles;
	public bool useSystemLanguagePerDefault = true;
	public string defaultLangCode = "EN";
}

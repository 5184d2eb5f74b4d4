using UnityEngine;

// The language codes the game can offer (lower-case ISO 639-1), each with its native name.
// Language.All narrows them to the ones a string table ships for.
public static class LanguageCodes
{
	public class Code
	{
		public string Name { get; private set; }
		public string NativeName { get; private set; }

		public Code(string _Name, string _NativeName)
		{
			Name = _Name;
			NativeName = _NativeName;
		}
	}

	private static readonly Code[] m_Codes =
	{
		new Code("ar", "العربية"),
		new Code("de", "Deutsch"),
		new Code("en", "English"),
		new Code("es", "Español"),
		new Code("fr", "Français"),
		new Code("it", "Italiano"),
		new Code("ja", "日本語"),
		new Code("ko", "한국어"),
		new Code("nl", "Nederlands"),
		new Code("pl", "Polski"),
		new Code("pt", "Português"),
		new Code("ru", "Русский"),
		new Code("tr", "Türkçe"),
		new Code("zh", "中文"),
	};

	// The same set on every platform; a fresh array, as callers sort it.
	public static Code[] GetAll(RuntimePlatform _Platform)
	{
		return (Code[]) m_Codes.Clone();
	}
}

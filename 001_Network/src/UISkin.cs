using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named set of UIStyles, stored as an asset and loaded with Resources.Load(path, typeof(UISkin)).
/// Styles are looked up by their Name; an unknown name gives UIStyle.none and an error in the log.
/// </summary>
public class UISkin : ScriptableObject
{
	public List<UIStyle> Styles = new List<UIStyle>();

	private Dictionary<string, UIStyle> m_Index;
	private int m_IndexedCount = -1;

	public UIStyle GetStyle(string _Name)
	{
		UIStyle style = FindStyle(_Name);
		if (style == null)
		{
			Print.LogError("Style '" + _Name + "' not found in skin " + name);
			return UIStyle.none;
		}
		return style;
	}

	/// <summary>
	/// Null when the skin has no style of that name.
	/// </summary>
	public UIStyle FindStyle(string _Name)
	{
		if (_Name == null)
			return null;
		if (m_Index == null || m_IndexedCount != Styles.Count)
			BuildIndex();
		UIStyle style;
		return m_Index.TryGetValue(_Name, out style) ? style : null;
	}

	private void BuildIndex()
	{
		m_Index = new Dictionary<string, UIStyle>();
		foreach (UIStyle style in Styles)
		{
			// The first style of a name wins, as a duplicate would be unreachable anyway.
			if (style != null && !string.IsNullOrEmpty(style.Name) && !m_Index.ContainsKey(style.Name))
				m_Index.Add(style.Name, style);
		}
		m_IndexedCount = Styles.Count;
	}
}

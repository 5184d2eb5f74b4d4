using System.Collections.Generic;

/// <summary>
/// A set of art suffix flags; its text is the file-name suffix, e.g. "_vip@2x" for VIP | Retina.
/// </summary>
public class UISuffixSet
{
	private readonly UISuffix m_Set;

	public UISuffixSet(UISuffix _Set)
	{
		m_Set = _Set;
	}

	public UISuffix Set { get { return m_Set; } }

	public bool HasRetina { get { return (m_Set & UISuffix.Retina) != 0; } }

	/// <summary>
	/// This set first, then without VIP, without Retina, without both, and last the plain file (no
	/// suffix); each distinct file name once.
	/// </summary>
	public IEnumerable<UISuffixSet> DowngradedVersionsForSprites()
	{
		UISuffix[] drops = { UISuffix.None, UISuffix.VIP, UISuffix.Retina, UISuffix.VIP | UISuffix.Retina, (UISuffix)0xFF };
		HashSet<string> seen = new HashSet<string>();
		foreach (UISuffix drop in drops)
		{
			UISuffixSet set = new UISuffixSet(m_Set & ~drop);
			if (seen.Add(set.ToString()))
				yield return set;
		}
	}

	public override string ToString()
	{
		string result = string.Empty;
		if ((m_Set & UISuffix.HD) != 0)
			result += UISuffix.HD.ToFilenameSuffix("_");
		if ((m_Set & UISuffix.VIP) != 0)
			result += UISuffix.VIP.ToFilenameSuffix("_");
		if ((m_Set & UISuffix.Retina) != 0)
			result += UISuffix.Retina.ToFilenameSuffix("@");
		return result;
	}
}

using System;
using System.Collections.Generic;
using System.Xml.Linq;

// A/B test groups the server put this player in (login reply: each /R/P/AB/TEST names its GROUP).
public class ABTest
{
	// Tests this client has variants for; it has none, so it asks the server for none.
	public static List<int> SupportedTests = new List<int>();

	// No tests: before login and after logout.
	public static ABTest Default
	{
		get { return new ABTest(); }
	}

	public List<int> AffectedGroups { get; private set; }

	private ABTest()
	{
		AffectedGroups = new List<int>();
	}

	// A TEST that cannot be read is skipped.
	public static ABTest Parse(IEnumerable<XElement> _Tests)
	{
		ABTest result = new ABTest();
		if (_Tests == null)
			return result;
		foreach (XElement test in _Tests)
		{
			try
			{
				int group = test.GetIntAttr("GROUP");
				if (!result.AffectedGroups.Contains(group))
					result.AffectedGroups.Add(group);
			}
			catch (Exception e)
			{
				Print.LogWarning("ABTest: bad TEST " + test + ": " + e.Message);
			}
		}
		return result;
	}
}

/*
 * Wraps a bundle identifier with its display and title names, read from an XML node's attributes
 * by Parse. Comparing it with a string ignores case and also accepts the tester form, which is the
 * id plus ".dev". For example, an id "a.b" matches both "A.B" and "a.b.dev".
 */
using System;
using System.Xml.Linq;

public class BundleID
{
	public string ID
	{
		get; private set;
	}
	
	public string DisplayName
	{
		get; private set;
	}
	
	public string TitleName
	{
		get; private set;
	}
	
	public BundleID(string _BundleID, string _DisplayName, string _TitleName)
	{
		ID = _BundleID;
		DisplayName = _DisplayName;
		TitleName = _TitleName;
	}
	
	/// <summary>
	/// Equals compares this instance against the other's ID through the == operator below, so a
	/// tester id counts as equal too; any other type is unequal.
	/// </summary>
	public override bool Equals(object _Obj)
	{
		if (_Obj is BundleID)
		{
			return this == ((BundleID) _Obj).ID;
		}
		if (_Obj is string)
		{
			return this == (_Obj as string);
		}
		return false;
	}
	
	public override int GetHashCode()
	{
		return this.ID.GetHashCode();
	}
	
	public static string GetTesterBundleID(string _BundleID)
	{
		return _BundleID + ".dev";
	}

	public static string GetTesterProductName(string _ProductName)
	{
		return "DEV" + _ProductName;
	}
	
	public static BundleID Parse(XElement _Node)
	{
		return new BundleID(_Node.GetStrAttr("BUNDLE_ID"), _Node.GetStrAttr("BUNDLE_DISPLAY_NAME"), _Node.GetStrAttr("BUNDLE_TITLE_NAME"));
	}

	public static bool operator == (BundleID _B0, string _B1)
	{
		return string.Compare(_B0.ID, _B1, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(GetTesterBundleID(_B0.ID), _B1, StringComparison.OrdinalIgnoreCase) == 0;
	}
	
	public static bool operator != (BundleID _B0, string _B1)
	{
		return !(_B0 == _B1);
	}
}

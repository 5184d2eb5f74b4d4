/// <summary>
/// Holds one achievement's data and progress; Name and Descr pass the stored definition strings to
/// Language.Get with "ACHIEVEMENT".
/// </summary>
public class Achievement
{
	public ulong	ID;
	public string	DefName;
	public ulong	Icon;
	public string	DefDescr;
	public int		Progress;
	public int		DesiredProgress;
	public bool 	Achieved;
	
	public GameID GameID;
	
	public string Name
	{
		get { return Language.Get(DefName, "ACHIEVEMENT", true, DefName); }
	}
	
	public string Descr
	{
		get { return Language.Get(DefDescr, "ACHIEVEMENT", true, DefDescr); }
	}
}

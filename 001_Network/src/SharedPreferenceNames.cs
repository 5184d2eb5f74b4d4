// Names of the shared preference stores that sibling applications read (PROJECT key SHARED_PREFERENCE_NAMES).
public class SharedPreferenceNames
{
	public string[] Names { get; private set; }

	public SharedPreferenceNames(string[] _Names)
	{
		Names = _Names ?? new string[0];
	}
}

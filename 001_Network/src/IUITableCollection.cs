/// <summary>
/// Table list view that refreshes from a TableInfo array, creates a loader and toggles ShowFriends.
/// </summary>
public interface IUITableCollection
{
	void UpdateTableView(TableInfo[] _Tables);

	void CreateLoader();

	bool ShowFriends { get; set; }
}

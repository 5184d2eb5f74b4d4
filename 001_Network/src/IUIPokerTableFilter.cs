/// <summary>
/// Poker table filter updated by difficulty, desk category and an empty flag, optionally instantly.
/// </summary>
public interface IUIPokerTableFilter
{
	void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant);

	void UpdateDeskCategory(int _Categoty, bool _Instant);

	void UpdateEmptyFlag(bool _Value);
}

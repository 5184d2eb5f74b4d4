/// <summary>
/// Blackjack table filter that updates its category by ID, instantly when _Instant is set.
/// </summary>
public interface IUIBlackjackTableFilter
{
	void UpdateCategory(int _CategoryID, bool _Instant);
}

/*
 * Holds the category tables of three games and answers lookups on them. Poker categories are
 * positions in the PokerDeskTypes array, while roulette and blackjack categories are Hashtable
 * entries keyed by category ID. Both constructors and Reset leave no collection null: a null
 * argument becomes an empty one. Every lookup picks its table through Categories, so a GameID
 * other than the three finds nothing and gets the empty or default result.
 */
using System.Collections;

// The table categories of every game, from the login reply: roulette and blackjack categories by
// ID, and the poker desk types, whose index is the poker category ID.
public class DeskCategoriesGroup
{
    public Hashtable RouletteCategories { get; private set; }
    public Hashtable BlackjackCategories { get; set; }
    public DeskType[] PokerDeskTypes { get; private set; }

    public DeskCategoriesGroup()
    {
        Reset();
    }

    public DeskCategoriesGroup(Hashtable _RouletteCategories, Hashtable _BlackjackCategories, DeskType[] _PokerDeskTypes)
    {
        RouletteCategories = _RouletteCategories ?? new Hashtable();
        BlackjackCategories = _BlackjackCategories ?? new Hashtable();
        PokerDeskTypes = _PokerDeskTypes ?? new DeskType[0];
    }

    public void Reset()
    {
        RouletteCategories = new Hashtable();
        BlackjackCategories = new Hashtable();
        PokerDeskTypes = new DeskType[0];
    }

    // Empty for an unknown category.
    public string GetBetsStringByCategoryID(GameID _GameID, int _CategoryID)
    {
        switch (_GameID)
        {
            case GameID.POKER:
                // The range check makes a negative or too-large ID give an empty string rather
                // than an index exception.
                return _CategoryID >= 0 && _CategoryID < PokerDeskTypes.Length ? PokerDeskTypes[_CategoryID].BetsString() : string.Empty;
            case GameID.ROULETTE:
                // A Hashtable indexer returns null for a missing key, and `as` gives null for a
                // value of another type, so both cases end in an empty string.
                RouletteCategory roulette = Categories(_GameID)[_CategoryID] as RouletteCategory;
                return roulette != null ? roulette.BetsString() : string.Empty;
            case GameID.BLACKJACK:
                BlackjackCategory blackjack = Categories(_GameID)[_CategoryID] as BlackjackCategory;
                return blackjack != null ? blackjack.BetsString() : string.Empty;
        }
        return string.Empty;
    }

    // The highest category whose minimum buy-in the amount covers; 0 when none does.
    public int GetMaxAvailableForAmount(GameID _GameID, double _Amount)
    {
        int result = 0;
        if (_GameID == GameID.POKER)
        {
            for (int i = 0; i < PokerDeskTypes.Length; i++)
            {
                // Keeps the last index whose minimum fits, so the result is the highest only while
                // the array is sorted by buy-in. Example: minimums 100, 500, 2000 and an amount of
                // 600 give 1. An amount below every minimum still returns 0, the same as a fit on
                // index 0.
                if (PokerDeskTypes[i].Buyin.MinBuyin <= _Amount)
                    result = i;
            }
            return result;
        }

        foreach (Category category in Categories(_GameID).Values)
        {
            // Categories without a Buyin are skipped. Because result starts at 0, only IDs above 0
            // can replace it.
            if (category.Buyin != null && category.Buyin.MinBuyin <= _Amount && category.ID > result)
                result = category.ID;
        }
        return result;
    }

    // The highest category whose minimum buy-in does not exceed the given one; INVALID_ID when none.
    public int GetCategoryIDByBuyIn(GameID _GameID, Buyin _BuyIn)
    {
        // Unlike GetMaxAvailableForAmount, "nothing fits" returns INVALID_ID here, and only the
        // given buy-in's minimum is compared.
        int result = Category.INVALID_ID;
        if (_BuyIn == null)
            return result;

        if (_GameID == GameID.POKER)
        {
            for (int i = 0; i < PokerDeskTypes.Length; i++)
            {
                if (PokerDeskTypes[i].Buyin.MinBuyin <= _BuyIn.MinBuyin)
                    result = i;
            }
            return result;
        }

        foreach (Category category in Categories(_GameID).Values)
        {
            // For roulette and blackjack the largest qualifying ID wins, whatever order the
            // Hashtable returns its values in.
            if (category.Buyin != null && category.Buyin.MinBuyin <= _BuyIn.MinBuyin && category.ID > result)
                result = category.ID;
        }
        return result;
    }

    private Hashtable Categories(GameID _GameID)
    {
        if (_GameID == GameID.ROULETTE)
            return RouletteCategories;
        // BlackjackCategories has a public setter and can be set to null, so a null table is
        // replaced by an empty one for the lookup.
        if (_GameID == GameID.BLACKJACK)
            return BlackjackCategories ?? new Hashtable();
        // Each call returns a new empty table, so lookups for any other game find no categories.
        return new Hashtable();
    }
}

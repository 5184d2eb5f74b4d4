/// <summary>
/// Holds the dealer's cards in a settable array and has no other logic.
/// </summary>
public class BlackjackDealer
{
    private CardInfo[] m_Cards;

    public BlackjackDealer()
    {
    }

    public CardInfo[] Cards
    {
        get
        {
            return this.m_Cards;
        }
        set
        {
            this.m_Cards = value;
        }
    }
}

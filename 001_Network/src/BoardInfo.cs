// The board of a poker table restored after a return: the community cards on it.
public class BoardInfo
{
    public CardInfo[] Cards;
}

// The game's stake moved into a pot at the end of a betting round (STAKE @PLACE @POTID @VALUE).
public class Stake
{
    public int Place { get; set; }

    public int PotId { get; set; }

    public double Value { get; set; }
}

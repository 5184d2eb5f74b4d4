// The game's poker pot (POT @AMOUNT @ID).
public class Pot
{
    public double Amount { get; set; }

    public int Id { get; set; }
}

// The game's lottery ticket as SEELOTTERYTICKET describes it: the prize under the scratch layer and the tickets left.
using System;
using System.Xml.Linq;

public class LotteryDesc
{
    public double Amount { get; set; }

    public int Tickets { get; set; }

    // LOTTERY @AMOUNT(prize of the ticket) @LOTTERY_TICKETS(tickets the player holds)
    public static LotteryDesc Parse(XElement _Node)
    {
        if (_Node == null)
            throw new Exception("Error in XML-response format: Node LOTTERY not found");

        return new LotteryDesc
        {
            Amount = _Node.GetDoubleAttr("AMOUNT"),
            Tickets = _Node.GetIntAttr("LOTTERY_TICKETS", 0)
        };
    }
}

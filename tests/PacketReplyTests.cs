using System.Xml.Linq;
using Network.Packets;
using Xunit;

// Replies parsed by the first commit's packets, through the XML helpers, Print and the string tables.
public class PacketReplyTests
{
    class AddBuddyProbe : AddBuddy
    {
        public bool OK { get { return IsOK; } }
        public string Error { get { return ErrorMSG; } }
    }

    class TransferLimitProbe : GetTransferLimit
    {
        public bool OK { get { return IsOK; } }
        public string Error { get { return ErrorMSG; } }
    }

    static AddBuddyProbe AddBuddyReply(string _Xml)
    {
        var packet = new AddBuddyProbe();
        packet.ResponseParser(XDocument.Parse(_Xml));
        return packet;
    }

    [Fact]
    public void AddBuddySucceedsOnlyWhenTheReplyCodeIsOne()
    {
        Assert.True(AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"1\"/></P></R>").OK);
        Assert.False(AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"2\"/></P></R>").OK);
    }

    [Fact]
    public void AddBuddyErrorShowsTheTextOfItsErrorId()
    {
        var withId = AddBuddyReply("<R><R CODE=\"ERROR\" ERROR_ID=\"5\"/></R>");
        Assert.False(withId.OK);
        Assert.Equal("A friend request to this player is already waiting for an answer.", withId.Error);

        Assert.Equal("The friend could not be added.", AddBuddyReply("<R><R CODE=\"ERROR\"/></R>").Error);
    }

    [Fact]
    public void AddBuddyReplyWithoutItsCodeNodeIsTheGenericError()
    {
        var packet = AddBuddyReply("<R><R CODE=\"OK\"/><P/></R>");
        Assert.False(packet.OK);
        Assert.Equal("The friend could not be added.", packet.Error);
    }

    [Fact]
    public void TransferLimitReplyWithoutLimitIsAnInvalidAnswer()
    {
        var packet = new TransferLimitProbe();
        packet.ResponseParser(XDocument.Parse("<R><R CODE=\"OK\"/><P/></R>"));
        Assert.False(packet.OK);
        Assert.Equal("The server sent an unexpected answer.", packet.Error);

        var good = new TransferLimitProbe();
        good.ResponseParser(XDocument.Parse("<R><R CODE=\"OK\"/><P><LIMIT VALUE=\"-5\"/></P></R>"));
        Assert.True(good.OK);
    }

    [Fact]
    public void ReplyWithoutACodeAttributeIsAnInvalidAnswer()
    {
        var packet = new TransferLimitProbe();
        packet.ResponseParser(XDocument.Parse("<R><R/></R>"));
        Assert.False(packet.OK);
        Assert.Equal("The server sent an unexpected answer.", packet.Error);
    }
}

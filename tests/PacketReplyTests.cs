using System.Xml.Linq;
using Network;
using Network.Packets;
using Xunit;

// Replies read by the packets as GameClient hands them on: parse, mark resolved, run the handler.
public class PacketReplyTests
{
    static void Reply(Packet _Packet, string _Xml)
    {
        _Packet.ResponseParser(XDocument.Parse(_Xml));
        _Packet.Resolved = true;
        _Packet.ResponseHandler();
    }

    static string AddBuddyReply(string _Xml)
    {
        string result = null;
        Reply(new AddBuddy(7, () => result = "ok", error => result = "failed: " + error, null), _Xml);
        return result;
    }

    [Fact]
    public void AddBuddySucceedsOnlyWhenTheReplyCodeIsOne()
    {
        Assert.Equal("ok", AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"1\"/></P></R>"));
        Assert.StartsWith("failed", AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"2\"/></P></R>"));
    }

    [Fact]
    public void AddBuddyErrorShowsTheTextOfItsErrorId()
    {
        Assert.Equal("failed: A friend request to this player is already waiting for an answer.",
            AddBuddyReply("<R><R CODE=\"ERROR\" ERROR_ID=\"5\"/></R>"));
        Assert.Equal("failed: The friend could not be added.", AddBuddyReply("<R><R CODE=\"ERROR\"/></R>"));
    }

    [Fact]
    public void AddBuddyReplyWithoutItsCodeNodeIsTheGenericError()
    {
        Assert.Equal("failed: The friend could not be added.", AddBuddyReply("<R><R CODE=\"OK\"/><P/></R>"));
    }

    [Fact]
    public void TransferLimitIsReadFromTheReplyAndAMissingLimitIsAnInvalidAnswer()
    {
        long? limit = null;
        string error = null;
        Reply(new GetTransferLimit(l => limit = l, e => error = e), "<R><R CODE=\"OK\"/><P><LIMIT VALUE=\"5000\"/></P></R>");
        Assert.Equal(5000, limit);

        Reply(new GetTransferLimit(l => limit = l, e => error = e), "<R><R CODE=\"OK\"/><P/></R>");
        Assert.Equal("The server sent an unexpected answer.", error);
    }

    [Fact]
    public void ReplyWithoutACodeAttributeIsAnInvalidAnswer()
    {
        string error = null;
        Reply(new GetTransferLimit(l => { }, e => error = e), "<R><R/></R>");
        Assert.Equal("The server sent an unexpected answer.", error);
    }
}

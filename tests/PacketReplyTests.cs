using System.Xml.Linq;
using Network.Packets;
using Xunit;

// A reply read by its packet as GameClient hands it on: parse, mark resolved, run the handler.
public class PacketReplyTests
{
    static string AddBuddyReply(string _Xml)
    {
        string result = null;
        var packet = new AddBuddy(7, () => result = "ok", error => result = "failed: " + error, null);
        packet.ResponseParser(XDocument.Parse(_Xml));
        packet.Resolved = true;
        packet.ResponseHandler();
        return result;
    }

    [Fact]
    public void AddBuddySucceedsOnlyWhenTheReplyCodeIsOne()
    {
        Assert.Equal("ok", AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"1\"/></P></R>"));
        Assert.Equal("failed: " + Language.Get("PACKET_CODE_ADD_BUDDY_3"), AddBuddyReply("<R><R CODE=\"OK\"/><P><CODE VALUE=\"3\"/></P></R>"));
    }
}

/*
 * Checks that ConnectAPI.Connect reports its outcome through the TapJoyConnected event before
 * returning, here as failure with a fixed message.
 */
using Xunit;
using TapjoyConnectWindowsPhone;

public class TapjoyConnectTests
{
    [Fact]
    public void ConnectReportsItsResultThroughTheEvent()
    {
        bool? succeeded = null;
        string message = null;
        ConnectAPI.TapjoyConnected handler = (ok, error) => { succeeded = ok; message = error; };
        ConnectAPI.TapJoyConnected += handler;
        try
        {
            ConnectAPI.Connect("app-id", "secret");
        }
        finally
        {
            // Unsubscribing in finally keeps the static event from holding this handler into later
            // tests.
            ConnectAPI.TapJoyConnected -= handler;
        }
        Assert.False(succeeded);
        Assert.Equal("This is stub library.", message);
    }
}

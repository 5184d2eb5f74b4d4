using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class LaunchLinkTests
{
    // As a run of the host with the argument would have it: the first scheme URL of the command line, read once.
    static void SetLaunchUrl(string _Url)
    {
        typeof(HWUtils).GetField("m_LaunchUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _Url);
        typeof(HWUtils).GetField("m_LaunchUrlRead", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
    }

    // The host started with "pokerapp://?cmd=playnow&server_id=..&desk_id=..": after login the player is at that table.
    [Fact]
    public void ALinkToATableOpensItAfterLogin()
    {
        using (var game = new Game())
        {
            try
            {
                ulong desk = game.Server.Tables.Keys.Last();
                SetLaunchUrl("pokerapp://?cmd=playnow&server_id=1&desk_id=" + desk);
                game.Start(Path.Combine(Path.GetTempPath(), "poker-tests", Guid.NewGuid().ToString("N")));
                game.Press("login_buttons/button_guest");
                game.WaitFor(() => game.Server.Received.Any(c => c.StartsWith("OBSERVE -d" + desk)), "OBSERVE of the linked table");
                PokerBase shown = null;
                game.WaitFor(() => (shown = UnityEngine.Object.FindObjectsOfType(typeof(PokerBase)).Cast<PokerBase>()
                    .FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Session != null)) != null, "a table to open", 30f);
                Assert.Equal(desk, shown.Session.Table.ID);
            }
            finally
            {
                SetLaunchUrl(null);
            }
        }
    }
}

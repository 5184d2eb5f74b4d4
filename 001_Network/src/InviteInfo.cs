// The game's invite programme (one entry of invite_info.php): what inviting friends earns and the code to share.
using System;

public class InviteInfo
{
    // The programmes this client can show (cmd/invite/chips|gold|vip|voice).
    private static readonly string[] SUPPORTED = { "chips", "gold", "vip", "voice" };

    public string Name { get; set; }

    public string Descr { get; set; }

    // Default invitation text.
    public string DefText { get; set; }

    public int Max { get; set; }

    public int Progress { get; set; }

    // The code the invited friend redeems.
    public string Redeem { get; set; }

    public static bool IsSupport(string _Name)
    {
        return Array.IndexOf(SUPPORTED, _Name) >= 0;
    }
}

// A game of the family offered in the lobby (GAMES/GAME of the login reply).
public class GameInfo
{
    public GameID ID;
    public string Name;
    public string Title;
    public bool Enabled;
    public ulong IconID;
    public string AppURL;
    // Comma-separated URL schemes that launch the game's app.
    public string LaunchURL;
    public string AuthURL;
}

// A game server the client is sent to (SERVER node of the "reconnect" push), like
// GameManager.ServerInfoFromUri plus the server's ID.
public class ServerInfo
{
    public string ID = string.Empty;

    public string ServerHost = string.Empty;

    public int ServerPort;
}

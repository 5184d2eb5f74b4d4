// A friend from a social network (not necessarily a player of the game).
public class SocialFriend
{
    public readonly string Name;
    public readonly string PictureUrl;
    public readonly bool InstalledApp;

    public SocialFriend(string _Name, string _PictureUrl, bool _InstalledApp = false)
    {
        Name = _Name;
        PictureUrl = _PictureUrl;
        InstalledApp = _InstalledApp;
    }

    public virtual string ShortName {
        get { return Name; }
    }
}

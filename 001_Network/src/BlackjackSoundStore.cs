/// <summary>
/// Blackjack sound store that adds nothing beyond a parameterless constructor.
/// </summary>
public class BlackjackSoundStore : SoundStore
{
    public BlackjackSoundStore()
    {
    }
}

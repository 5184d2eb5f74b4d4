// An entry of the account's level tables; the login reply does not fill them.
public class LevelInfo
{
}

/// <summary>
/// Contract supplying a login button's label, icon name and style.
/// </summary>
public interface ILoginInterfaceProvider
{
    string LoginLabel { get; }
    string LoginIcon { get; }
    UIStyle LoginButton { get; }
}

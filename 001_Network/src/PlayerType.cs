/// <summary>
/// Player kinds Manual, AI, Host and Tutorial, numbered 0 to 3 by default.
/// </summary>
public enum PlayerType
{
	Manual,
	AI,
	Host,
	Tutorial
}

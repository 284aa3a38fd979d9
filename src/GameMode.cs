/// <summary>
/// The only mode, Normal, has value 0.
/// </summary>
public enum GameMode
{
	Normal,
}

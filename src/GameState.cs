/// <summary>
/// The state of a run; weather changes only while it is InGame.
/// </summary>
public enum GameState
{
	PreGame,
	InGame,
	Pause,
	GameOver,
}

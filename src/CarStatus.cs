/// <summary>
/// None must stay 0: Init reads a car without a saved status as None.
/// </summary>
public enum CarStatus
{
	None,
	Hidden,
	Locked,
	Unlocked,
}

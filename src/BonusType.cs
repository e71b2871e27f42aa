/// <summary>
/// What a bonus prize adds to: free games or the multiplier.
/// </summary>
public enum BonusType
{
	FreeGame,
	Multiplier
}

/// <summary>
/// Three speed levels with explicit values: Slow 1, Normal 2, Quick 3.
/// </summary>
public enum WaveSpeed
{
	Slow = 1,
	Normal = 2,
	Quick = 3
}

/// <summary>
/// Five range categories, from VeryVeryShort to Long, valued 0 to 4.
/// </summary>
public enum WaveRange
{
	VeryVeryShort,
	VeryShort,
	Short,
	Medium,
	Long
}

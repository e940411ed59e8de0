/// <summary>
/// Seven wave kinds; WaveController branches on Static, BulletTime, ActiveWave and Gold.
/// </summary>
public enum WaveType
{
	Classic,
	Freeze,
	Static,
	Kill,
	BulletTime,
	ActiveWave,
	Gold
}

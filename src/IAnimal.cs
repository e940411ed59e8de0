/// <summary>
/// Contract for objects that accept an EntitySoundBank through SetSoundBank.
/// </summary>
public interface IAnimal
{
	void SetSoundBank(EntitySoundBank soundBank);
}

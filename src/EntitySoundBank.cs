using UnityEngine;
using Newtonsoft.Json;

[CreateAssetMenu(fileName = "EntitySoundBank", menuName = "briroVel/Create EntitySoundBank")]
public class EntitySoundBank : ScriptableObject
{
    public AudioClip[] generatorClick;
    public AudioClip generatorOpen;
    public AudioClip entityClick;
    public AudioClip entityLife;
    public AudioClip entityDeath;
    public AudioClip entityBlossom;

    private GameObject entity;

    public void OnGeneratorClick(int index)
    {
        // The index is clamped, so out-of-range values play the first or last clip; an empty array
        // still throws.
        SoundManager.Instance.PlayFXAudioClip(generatorClick[Mathf.Clamp(index, 0, generatorClick.Length - 1)]);
    }

    public void OnGeneratorOpen()
    {
        SoundManager.Instance.PlayFXAudioClip(generatorOpen);
    }

    public void OnEntitySpawn(GameObject entity)
    {
        // Only one entity is kept, so a shared bank stops the life sound of the most recently
        // spawned entity.
        this.entity = entity;
        SoundManager.Instance.PlayEntityLife(entity, entityLife);
    }

    public void OnEntityDies()
    {
        SoundManager.Instance.PlayFXAudioClip(entityDeath);
        SoundManager.Instance.StopEntityLife(entity);
    }

    public void OnEntityBlossom()
    {
        SoundManager.Instance.PlayFXAudioClip(entityBlossom);
        SoundManager.Instance.StopEntityLife(entity);
    }

    public void OnEntityClick()
    {
        SoundManager.Instance.PlayFXAudioClip(entityClick);
    }
}

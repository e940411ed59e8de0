/*
 * A ScriptableObject asset, made from the editor's asset menu, holding the clips for generators
 * and entities; each method hands a clip to SoundManager.Instance. OnEntitySpawn starts a life
 * sound tied to the entity object, and OnEntityDies or OnEntityBlossom play their effect clip and
 * stop that life sound.
 */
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

    public void OnGeneratorClick(int index)
    {
        // Indexes past the top fall back to the last clip and negatives to the first: index 5 with
        // three clips plays clip 2.
        SoundManager.Instance.PlayFXAudioClip(generatorClick[Mathf.Clamp(index, 0, generatorClick.Length - 1)]);
    }

    public void OnGeneratorOpen()
    {
        SoundManager.Instance.PlayFXAudioClip(generatorOpen);
    }

    public void OnEntitySpawn(GameObject entity)
    {
        SoundManager.Instance.PlayEntityLife(entity, entityLife);
    }

    public void OnEntityDies(GameObject entity)
    {
        SoundManager.Instance.PlayFXAudioClip(entityDeath);
        SoundManager.Instance.StopEntityLife(entity);
    }

    public void OnEntityBlossom(GameObject entity)
    {
        SoundManager.Instance.PlayFXAudioClip(entityBlossom);
        SoundManager.Instance.StopEntityLife(entity);
    }

    public void OnEntityClick()
    {
        SoundManager.Instance.PlayFXAudioClip(entityClick);
    }
}

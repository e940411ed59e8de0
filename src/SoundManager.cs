using UnityEngine;

/// <summary>
/// Singleton that plays the sound effects, the wave births by tone, the looping life sound of an
/// entity and the game music.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum WaveTone
    {
        VeryLow,
        Medium,
        VeryHigh
    }

    public static SoundManager Instance;

    public AudioSource fxSource;
    public AudioSource musicSource;
    public AudioClip waveBirthVeryLow;
    public AudioClip waveBirthMedium;
    public AudioClip waveBirthVeryHigh;
    public AudioClip playerReachesGold;
    public AudioClip gameMusic;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayFXAudioClip(AudioClip clip)
    {
        fxSource.PlayOneShot(clip);
    }

    public void PlayWaveBirth(WaveTone tone)
    {
        switch (tone)
        {
            case WaveTone.VeryLow:
                PlayFXAudioClip(waveBirthVeryLow);
                break;
            case WaveTone.VeryHigh:
                PlayFXAudioClip(waveBirthVeryHigh);
                break;
            default:
                PlayFXAudioClip(waveBirthMedium);
                break;
        }
    }

    /// <summary>
    /// Loops the clip on the entity's own audio source, added on first use.
    /// </summary>
    public void PlayEntityLife(GameObject entity, AudioClip clip)
    {
        AudioSource source = entity.GetComponent<AudioSource>();
        if (source == null)
        {
            source = entity.AddComponent<AudioSource>();
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
    }

    public void StopEntityLife(GameObject entity)
    {
        entity.GetComponent<AudioSource>().Stop();
    }

    public void PlayPlayerReachesGold()
    {
        PlayFXAudioClip(playerReachesGold);
    }

    public void StartGameMusic()
    {
        if (GameManager.Instance.musicOn)
        {
            musicSource.clip = gameMusic;
            musicSource.loop = true;
            musicSource.Play();
        }
    }
}

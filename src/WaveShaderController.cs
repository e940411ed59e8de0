/*
 * Animates a wave material through its _Color and _WaveWidth properties. Init must run first,
 * because it caches the renderer's material and records the initial color. FadeOut records a start
 * time and duration; Update then lerps alpha to zero and raises OnWaveFadeOutEnd once at the end,
 * while StopFade cancels the fade and restores full alpha. GoalAnimation is a coroutine, run by
 * the caller, that widens the ring to the object's scale and eases it back.
 */
using UnityEngine;
using System.Collections;

public class WaveShaderController : MonoBehaviour
{
    public delegate void WaveShaderEvent();

    public bool fade = false;
    public event WaveShaderEvent OnWaveFadeOutEnd;
    
    private Material waveMaterial;
    /// <summary>
    /// Positive means fading, 0 idle, and -1 finished; Update acts only on positive values.
    /// </summary>
    private float fadeOutDuration = 0.0f;
    private float fadeOutStartDate;
    private Color waveInitialColor;

    /// <summary>
    /// Init material
    /// </summary>
    /// <param name="waveWidth"></param>
    /// <param name="initialColor"></param>
    public void Init(float waveWidth, Color initialColor)
    {
        CheckMaterial();
        waveMaterial.SetFloat("_WaveWidth", Mathf.Max(0.001f, waveWidth));
        waveMaterial.SetColor("_Color", initialColor);
        waveInitialColor = initialColor;
    }

    /// <summary>
    /// Fade out the material
    /// </summary>
    /// <param name="duration"></param>
    public void FadeOut(float duration)
    {
        fadeOutDuration = duration;
        // Time.time is scaled game time, so a time-scale change alters the fade as well.
        fadeOutStartDate = Time.time;
    }

    /// <summary>
    /// Stop Fading
    /// </summary>
    public void StopFade()
    {
        fadeOutDuration = 0.0f;
        Color initialColor = waveInitialColor;
        // Alpha is set to 1 whatever the initial alpha was.
        initialColor.a = 1;
        waveMaterial.SetColor("_Color", initialColor);
    }

    void Update()
    {
        if(fade)
        {
            // The inspector flag triggers a single 0.5 s fade.
            FadeOut(0.5f);
            fade = false;
        }

        if (fadeOutDuration > 0.0f)
        {
            // One second into a 2 s fade gives p 0.5, so alpha is half the initial value.
            float p = (Time.time - fadeOutStartDate) / fadeOutDuration;
            p = Mathf.Clamp01(p);

            Color targetColor = waveInitialColor;
            targetColor.a = 0f;
            targetColor = Color.Lerp(waveInitialColor, targetColor, p);
            waveMaterial.SetColor("_Color", targetColor);

            if (p >= 1.0f)
            {
                // Setting -1 stops Update from firing the event again on later frames.
                fadeOutDuration = -1f;
                if (OnWaveFadeOutEnd != null)
                {
                    OnWaveFadeOutEnd();
                }
            }
        }
    }

    private void CheckMaterial()
    {
        if (waveMaterial == null)
        {
            MeshRenderer renderer = GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                // renderer.material returns an instance for this renderer, so changes do not reach
                // other objects sharing the asset.
                waveMaterial = renderer.material;
            }
        }
    }

    public void SetWaveColor(Color col) {
        waveMaterial.SetColor ("_Color", col);
    }
    
    public Color GetWaveColor() {
        return waveMaterial.GetColor ("_Color");
    }

    public IEnumerator GoalAnimation(float fadeDuration)
    {
        float intialWidth = waveMaterial.GetFloat("_WaveWidth");
        waveMaterial.SetFloat("_WaveWidth", gameObject.transform.localScale.x);
        // This is the widening to undo: the object's x scale minus the original width.
        float distance = waveMaterial.GetFloat("_WaveWidth") - intialWidth;
        float startValue = waveMaterial.GetFloat("_WaveWidth");
        float fadeStartTime = Time.time;

        while (Time.time - fadeStartTime < fadeDuration)
        {
            float fraction = (Time.time - fadeStartTime) / fadeDuration;
            // Cubic decelerate
            fraction = 1 - fraction;
            // Cubic ease-out: halfway through, fraction is 1 - 0.5³ = 0.875, so most of the shrink
            // happens early.
            fraction = fraction * fraction * fraction;
            fraction = 1 - fraction;
            // Clamped
            fraction = fraction > 1.0f ? 1.0f : fraction;
            waveMaterial.SetFloat("_WaveWidth", startValue - distance * fraction);
            yield return new WaitForEndOfFrame();
        }

        // The exact original width is restored after the last frame.
        waveMaterial.SetFloat("_WaveWidth", intialWidth);
    }
}

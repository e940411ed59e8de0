/*
 * Drives an expanding circular ring: each frame it grows currentRadius (or shrinks it for a Gold
 * wave the player is on), scales the transform to match, and starts a shader fade timed so the
 * ring vanishes as it reaches range. All visuals go through a child WaveShaderController: Init
 * configures it, and FadeWave starts its fade and subscribes OnFadeOutEnded, which destroys the
 * object, after a deceleration when the player is on this wave. Init must run before Update or
 * FadeWave because both use shaderController; only Static waves call it themselves, from Awake.
 * waveEnabled is cleared by fades, deceleration and DisableWaveTemporary, and is read through
 * IsWaveEnabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class WaveController : MonoBehaviour
{
    // General
    public WaveType type;
    public Color color = Color.white;
    public float range = 1.0f;
    public float lifeDuration = 5.0f;
    public float speed = 1.0f;
    public float fadeDuration = 2.0f;
    public float goalAnimationFadeDuration = 1.0f;
    /// <summary>
    /// Must be set before Init, which applies it as the starting uniform scale.
    /// </summary>
    public float currentRadius;
    public float thickness = 0.1f;
    /// <summary>
    /// Width of the band just inside currentRadius where IsTouchingWave returns true.
    /// </summary>
    public float snapDistance = 0.2f;

    /// <summary>
    /// Lets FadeWave start the shader fade only once; StopFadeWave clears it so a bullet-time speed
    /// change can start a new fade.
    /// </summary>
    private bool fadeStarted = false;
    private bool waveEnabled = true;

    // BulletTime
    private bool bulletTimeEnabled = false;
    private float bulletTimeSpeed = 0.05f;
    /// <summary>
    /// Scales the fade lookahead in Update: with speed 0.05, fadeDuration 2 and multiplier 20, the
    /// fade starts 2 units before range instead of 0.1.
    /// </summary>
    private float bulletTimeFadeMultiplier = 1.0f;

    // Freeze
    private float currentSpeed = 1.0f;

    // Gold
    private bool particlesDone = false;
    private ParticleSystem[] particles;

    // Death
    private float decelerateDuration = 0.5f;

    private WaveShaderController shaderController;


    /// <summary>
    /// Permet de savoir si on a pas deja registered sur la mesme explosion puisque elle peut appeler la coroutine plusieurs fois
    /// </summary>
    private List<GameObject> waveGeneratorActivated = new List<GameObject>();

    private void Awake()
    {
        // Only Static waves initialise themselves, using the color GameManager gives for their
        // type.
        if (type == WaveType.Static)
        {
            color = GameManager.Instance.GetWaveColor(type);
            Init();
        }
    }

    /// <summary>
    /// Inits the wave.
    /// </summary>
    public void Init()
    {
        if (type == WaveType.Gold)
        {
            // The array also acts as the Gold marker, because Update adjusts particle shapes only
            // when it is non-null.
            particles = GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                var main = particles[i].main;
                main.startColor = color;
            }
        }

        // Init waveObject scale
        transform.localScale = new Vector3(currentRadius, currentRadius, currentRadius);
        // Init wave shader
        shaderController = GetComponentInChildren<WaveShaderController>();
        shaderController.Init(thickness, color);
        // Make sure the fadeDuration isn't greater than the lifeDuration
        fadeDuration = fadeDuration > lifeDuration ? lifeDuration : fadeDuration;


        shaderController.GetComponent<MeshRenderer>().sortingLayerName = "Player";

        // Update moves the radius by currentSpeed; speed is kept as the value restored when bullet
        // time ends.
        currentSpeed = speed;
    }


    private void Update()
    {
        // Static waves never grow, fade or get disabled here.
        if (type != WaveType.Static)
        {
            if (type == WaveType.BulletTime)
            {
                // Speed changes only on a transition of whether the player's current wave is this
                // object, not on every frame.
                if (!bulletTimeEnabled && GameManager.PlayerInstance.GetCurrentWave() == gameObject)
                {
                    bulletTimeEnabled = true;
                    bulletTimeFadeMultiplier = 20.0f;
                    // ChangeBulletTimeSpeed also stops the fade, so the lookahead check below runs
                    // again with the new speed and multiplier.
                    ChangeBulletTimeSpeed(bulletTimeSpeed);
                }
                else if (bulletTimeEnabled && GameManager.PlayerInstance.GetCurrentWave() != gameObject)
                {
                    bulletTimeEnabled = false;
                    bulletTimeFadeMultiplier = 1.0f;
                    ChangeBulletTimeSpeed(speed);
                }
            }

            // Default expansion
            if (type == WaveType.Gold && GameManager.PlayerInstance.GetCurrentWave() == gameObject)
            {
                // Contracts toward a floor near 0.8 and can undershoot it by one step: radius
                // 0.82, speed 1 and a 0.033 s frame give 0.787.
                if (currentRadius > 0.80f)
                {
                    currentRadius -= currentSpeed * Time.deltaTime;
                }

				// Only apply to gold wave
				if (particles != null) {
					for (int i = 0; i < particles.Length; i++) {
						var shape = particles [i].shape;
						shape.radius = currentRadius;
					}
				}
            }
            else
            {
                currentRadius += currentSpeed * Time.deltaTime;
				// Only apply to gold wave
				if (particles != null) {
					for (int i = 0; i < particles.Length; i++) {
						var shape = particles [i].shape;
						// While expanding, the particle emission circle sits one thickness inside
						// the ring.
						shape.radius = currentRadius - thickness;
					}
				}
            }

            transform.localScale = new Vector3(currentRadius, currentRadius, currentRadius);

            // Start fadeOut in order to completly fade the wave when it reachs its max range
            if ((!fadeStarted) && currentRadius + currentSpeed * fadeDuration * bulletTimeFadeMultiplier >= range)
            {
                // The fade lasts the time left to reach range at the current speed, floored at
                // 0.01 s: range 5, radius 3, speed 1 and fadeDuration 2 give a 2 s fade.
                FadeWave(Mathf.Max((range - currentRadius) / currentSpeed, 0.01f));
            }

            if (fadeStarted)
            {
                // A fading wave is disabled once its shader alpha drops below 0.1, unless the
                // player is currently on it.
                if (shaderController.GetWaveColor().a < disablingThresholdAlpha && GameManager.PlayerInstance.GetCurrentWave() != gameObject)
                {
                    waveEnabled = false;
                }
            }
        }

        if (type == WaveType.ActiveWave)
        {
            // Every frame, each tagged generator whose position lies in the ring band is
            // triggered, provided it is not an ActiveWave, its autoGenerateFrequency is exactly 0,
            // and this wave has not triggered it before.
            GameObject[] generatorObjects = GameObject.FindGameObjectsWithTag("WaveGenerator");
            foreach (GameObject generatorObj in generatorObjects)
            {
                if (IsTouchingWave(generatorObj.transform.position))
                {
                    WaveGenerator generator = generatorObj.GetComponent<WaveGenerator>();
                    if (generator.waveType != WaveType.ActiveWave
                        && !waveGeneratorActivated.Contains(generatorObj)
                       && generator.autoGenerateFrequency == 0.0f)
                    {
                        waveGeneratorActivated.Add(generatorObj);
                        generator.GenerateWave();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the bullet time speed.
    /// </summary>
    /// <param name="newSpeed">New speed.</param>
    private void ChangeBulletTimeSpeed(float newSpeed)
    {
        currentSpeed = newSpeed;
        // Restores full alpha and clears fadeStarted, so Update can start a new fade.
        StopFadeWave();
    }

    // Public fade function ( fake fadeOut, deccelerate )
    public void FadeWave(float duration, bool disable = false)
    {
        if (disable)
        {
            // Stopping by name works only because DisableWaveTemporary starts this coroutine by
            // name.
            StopCoroutine("EnableWaveWithDuration");
            waveEnabled = false;
        }

        if (!fadeStarted)
        {
            fadeStarted = true;

            shaderController.FadeOut(duration);
            // Removing before adding leaves a single subscription when FadeWave runs again after
            // StopFadeWave.
            shaderController.OnWaveFadeOutEnd -= OnFadeOutEnded;
            shaderController.OnWaveFadeOutEnd += OnFadeOutEnded;
        }
    }

    // Stop the fade
    private void StopFadeWave()
    {
        fadeStarted = false;
        shaderController.StopFade();
    }

    private void OnFadeOutEnded()
    {
        if (GameManager.PlayerInstance.GetCurrentWave() == gameObject)
        {
            StartCoroutine(DeccelerateAndDestroy());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator DeccelerateAndDestroy()
    {
        waveEnabled = false;
        float initialSpeed = currentSpeed;
        // Linear deceleration to zero over about decelerateDuration: an initial speed of 2 over
        // 0.5 s gives 4 units per second squared.
        float decelerationFactor = initialSpeed / decelerateDuration;

        while (currentSpeed > 0)
        {
            currentSpeed -= decelerationFactor * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Clears the negative overshoot left by the last step.
        currentSpeed = 0;

        yield return new WaitForSeconds(0.2f);

        Destroy(gameObject);
    }

    public void ReachGoal()
    {
        // The coroutine runs on this component, so destroying the wave or calling ResetWave stops
        // it.
        StartCoroutine(shaderController.GoalAnimation(goalAnimationFadeDuration));
    }

    public bool IsTouchingWave(Vector3 pos)
    {
        // Vector2.Distance drops z, so the test is made in the XY plane only.
        float distanceFromCenter = Vector2.Distance(pos, transform.position);
        // The band is (currentRadius - snapDistance, currentRadius]: radius 3 and snap 0.2 accept
        // distances above 2.8 up to 3.0.
        if (distanceFromCenter > currentRadius - snapDistance && distanceFromCenter <= currentRadius)
        {
            return true;
        }

        return false;
    }

    private float disablingThresholdAlpha = 0.1f;


    /// <summary>
    /// Disables the wave for a short time.
    /// </summary>
    public void DisableWaveTemporary()
    {
        waveEnabled = false;
        // Started by name so that FadeWave can cancel it with StopCoroutine(string).
        StartCoroutine("EnableWaveWithDuration");
    }

    private IEnumerator EnableWaveWithDuration()
    {
        yield return new WaitForSeconds(1f);
        waveEnabled = true;
    }

    public void ResetWave()
    {
        // Also stops a running DeccelerateAndDestroy or goal animation; fade state and speed are
        // left as they are.
        StopAllCoroutines();
        waveEnabled = true;
    }

	public bool IsWaveEnabled() 
	{
		return waveEnabled;
	}

    public float GetCurrentRadius()
    {
        return currentRadius;
    }

    public void SetWaveColor(Color col) {
        // Fades and StopFade still start from the Init color, not from this one.
        shaderController.SetWaveColor (col);
    }


}

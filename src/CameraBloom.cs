/*
 * Flashes bloom when GameEvents.GoalReached fires and fades it out linearly over one second. Awake
 * disables the effect and subscribes, OnDestroy unsubscribes, and Update drives the fade.
 */
using UnityEngine;

public class CameraBloom : MonoBehaviour
{
	private UnityStandardAssets.ImageEffects.BloomOptimized bloom;

	private float effectStartDate = 0f;
	private float currentStandardIntensity = 0f;
	private float currentStandardBloomNextChangeDate = 0f;

	private const float effectMaxIntensity = 0.2f;
	private const float effectDuration = 1f;

	private void Awake()
    {
		bloom = GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		bloom.enabled = false;
		GameEvents.OnGoalReached += OnGoalReached;
	}

	private void OnDestroy()
    {
		GameEvents.OnGoalReached -= OnGoalReached;
	}

	private void OnGoalReached()
    {
		bloom.enabled = true;
		bloom.intensity = effectMaxIntensity;

		effectStartDate = Time.time;
	}

	private void Update()
    {
		if (effectStartDate > 0f)
        {
            // 0.25 s after the goal the state is 0.75, giving intensity 0.15; at 1 s bloom is
            // switched off and the start time set to -1 so the fade stops running.
            float effectState = 1f - Mathf.Clamp01(Time.time - effectStartDate);
			bloom.intensity = effectState * effectMaxIntensity;

			if (effectState <= 0f)
            {
				effectStartDate = -1f;
				bloom.enabled = false;
			}
        }
    }
}

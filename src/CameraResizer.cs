/*
 * Each frame fits the main camera's orthographic size to the screen aspect and stretches the
 * background vertically beyond 5.4 units.
 */
using UnityEngine;

public class CameraResizer : MonoBehaviour
{
	public GameObject backgroundSprite;

	private void Update()
    {
		// 1920×1080 gives 86.4·1080 / (1920·9) = 5.4, leaving the background unscaled.
		float v = (86.4f * Screen.height) / (Screen.width * 9f);

		if (v != Camera.main.orthographicSize)
        {
			Camera.main.orthographicSize = v;

			Vector3 vectorScale = Vector3.one;
			vectorScale.y = Mathf.Max(1f, v / camera169Height);

			backgroundSprite.transform.localScale = vectorScale;
		}
	}

	private const float camera169Height = 5.4f;
}

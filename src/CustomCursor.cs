/*
 * Keeps this object at the mouse's world position and drives the software cursor image, playing a
 * four-frame texture sequence on each Rewired Click press. GameManager.Instance.hideCursor is read
 * in Awake, which clears the cursor image when it is set, and on every Update, which then does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomCursor : MonoBehaviour
{
	public List<Texture2D> cursorTextures;
	public float clickAnimationDuration = 1f;

	private Rewired.Player player;

	void Awake()
    {
		player = Rewired.ReInput.players.GetPlayer("Player");

		if (GameManager.Instance.hideCursor)
        {
			Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.ForceSoftware);
		}
		else
        {
			Cursor.SetCursor(cursorTextures[0], new Vector2(16, 16), CursorMode.ForceSoftware);
		}
	}

	void Update()
    {
		if (GameManager.Instance.hideCursor)
        {
			return;
        }

		Vector3 newPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        newPosition.z = 0f;
        transform.position = newPosition;

		if (player.GetButtonDown(PlayerInput.Click))
        {
			// Stopping the coroutine by name first restarts the sequence from its first frame on
			// quick repeated clicks; cursorTextures needs at least four entries.
			StopCoroutine("StartClickAnim");
			StartCoroutine("StartClickAnim");
		}
    }

	private IEnumerator StartClickAnim()
    {
		Cursor.SetCursor(cursorTextures[1], new Vector2(16f, 16f), CursorMode.ForceSoftware);
		// Real-time waits keep the 0.05 s frames running even when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(0.05f);

		Cursor.SetCursor(cursorTextures[2], new Vector2(16f, 16f), CursorMode.ForceSoftware);
		yield return new WaitForSecondsRealtime(0.05f);

		Cursor.SetCursor(cursorTextures[3], new Vector2(16f, 16f), CursorMode.ForceSoftware);
		yield return new WaitForSecondsRealtime(0.05f);

		Cursor.SetCursor(cursorTextures[0], new Vector2(16f, 16f), CursorMode.ForceSoftware);
	}
}

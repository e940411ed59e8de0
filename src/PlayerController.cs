using System.Collections;
using UnityEngine;
using Rewired;

/// <summary>
/// The player rides the edge of a "Wave" ring, moves along it with the move axes, takes the enabled
/// rings it touches, loses on a kill ring or on Reset, and respawns on the level's start ring.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 3f; // units per second along the ring
    public float respawnDelay = 0.5f; // in sec

    private Player player;
    private WaveController currentWave;
    private float angle; // in radians, around the ring's centre
    private bool dyingOrRespawning;

    private void Awake()
    {
        player = ReInput.players.GetPlayer("Player");
    }

    private void Update()
    {
        if (dyingOrRespawning)
        {
            return;
        }

        if (player.GetButtonDown(PlayerInput.Reset))
        {
            OnLose();
            return;
        }

        if (currentWave != null)
        {
            // Only the part of the input along the ring's tangent moves the player.
            Vector2 input = new Vector2(player.GetAxis(PlayerInput.MoveHorizontal), player.GetAxis(PlayerInput.MoveVertical));
            Vector2 tangent = new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle));
            float radius = currentWave.GetCurrentRadius();
            angle += Vector2.Dot(input, tangent) * moveSpeed * Time.deltaTime / radius;
            transform.position = currentWave.transform.position + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius;
        }

        WaveController touchedWave = null;
        foreach (GameObject waveObj in GameObject.FindGameObjectsWithTag("Wave"))
        {
            WaveController wave = waveObj.GetComponent<WaveController>();
            if (wave != currentWave && wave.IsWaveEnabled() && wave.IsTouchingWave(transform.position))
            {
                if (wave.type == WaveType.Kill)
                {
                    OnLose();
                    return;
                }
                if (touchedWave == null)
                {
                    touchedWave = wave;
                }
            }
        }

        if (touchedWave != null)
        {
            TakeWave(touchedWave);
        }
    }

    private void TakeWave(WaveController wave)
    {
        // The ring left is disabled for a while so that it does not take the player straight back.
        if (currentWave != null)
        {
            currentWave.DisableWaveTemporary();
        }
        currentWave = wave;
        Vector2 offset = transform.position - wave.transform.position;
        angle = Mathf.Atan2(offset.y, offset.x);

        LevelController level = GameManager.Instance.GetCurrentLevelController();
        if (wave.gameObject == level.waveEnd && !level.IsLevelEnded())
        {
            GameManager.Instance.ReachLevelGoal();
            wave.ReachGoal();
        }
    }

    private IEnumerator Respawn()
    {
        yield return new WaitForSeconds(respawnDelay);

        transform.position = GameManager.Instance.GetResetPosition();
        TakeWave(GameManager.Instance.GetCurrentLevelController().waveStart.GetComponent<WaveController>());
        GameManager.Instance.ResetStaticWaves();
        GameManager.Instance.ResetWaveGeneratorAutoTimer();
        dyingOrRespawning = false;
    }

    public GameObject GetCurrentWave()
    {
        return currentWave == null ? null : currentWave.gameObject;
    }

    public bool IsDyingOrRespawning()
    {
        return dyingOrRespawning;
    }

    /// <summary>
    /// Loses once until respawned: the player leaves its ring and stops, then respawns.
    /// </summary>
    public void OnLose()
    {
        if (dyingOrRespawning)
        {
            return;
        }

        dyingOrRespawning = true;
        currentWave = null;
        StartCoroutine(Respawn());
    }
}

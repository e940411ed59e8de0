/*
 * Base for a level: Awake turns spawnRotation, in degrees, into a unit direction once, and the
 * spawn point sits on the start wave's edge along that direction. It also keeps an ended flag that
 * other code sets.
 */
using UnityEngine;

public class LevelController : MonoBehaviour {

    public GameObject waveStart;
    public GameObject waveEnd;
    public Color levelColor = Color.white;
    public int spawnRotation;

    protected Vector2 startDirection = new Vector2(1, 0);
    protected bool levelEnded = false;

    private void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        startDirection.x = Mathf.Cos(spawnRotation * Mathf.PI / 180.0f);
        startDirection.y = Mathf.Sin(spawnRotation * Mathf.PI / 180.0f);
    }

    /// <summary>
    /// Example: spawnRotation 90 gives direction (0, 1), so with a radius of 2 the spawn point is 2
    /// units above waveStart's centre.
    /// </summary>
    public Vector3 GetStartPosition()
    {
        return (waveStart.transform.position
            + new Vector3(waveStart.GetComponent<WaveController>().GetCurrentRadius() * startDirection.x, waveStart.GetComponent<WaveController>().GetCurrentRadius() * startDirection.y, 0));
    }

    public void SetLevelEnded(bool isEnded)
    {
        levelEnded = isEnded;
    }

    public bool IsLevelEnded()
    {
        return levelEnded;
    }
}

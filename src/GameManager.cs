/*
 * Runs the scene's level flow. Levels sit side by side, each 19.2 units wide and centred at 19.2
 * times its index, and every frame the player's x position and current wave decide whether to
 * scroll to the next or previous level or call the player's lose handler. A level change starts
 * two coroutines, a cubic ease-out camera move and a background colour fade, and reports the first
 * forward exit of each level to analytics. Awake publishes static references to itself, the player
 * and the background for other components, and static tables turn wave speed and range settings
 * into numbers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;


public class GameManager : MonoBehaviour {

    // Debug
    public bool debugCheats = false;

    // Misc settings
    public bool hideCursor = false;

    // Sounds
    public bool musicOn = true;

    // Timings
    public float camTravelDuration = 0.5f; // in sec
    /// <summary>
    /// Fraction of the full background fade added per second; at 1 the fade takes about one second.
    /// </summary>
    public float changeColorSpeed = 1f;

    // Colors
    public Color classicColor = Color.white;
    public Color freezeColor = Color.white;
    public Color staticColor = Color.white;
    public Color killColor = Color.white;
    public Color bulletTimeColor = Color.white;

    // Game
    public static GameManager Instance;
    /// <summary>
    /// Set in Awake and read by other components, so they are valid only after this Awake has run.
    /// </summary>
    public static PlayerController PlayerInstance;
    public static SpriteRenderer Background;
    /// <summary>
    /// The bounds in Update assume level i spans x from 19.2 * i - 9.6 to 19.2 * i + 9.6, so the
    /// list must be ordered and placed that way.
    /// </summary>
    public List<LevelController> levels = new List<LevelController>();
    [Space]
    public int startLevel;


    // Private vars
    private int currentLevel;
    private int previousLevel;
    /// <summary>
    /// One flag per level except the last, set when that level is first left going forward; the
    /// last level is never left forward, so it needs no entry.
    /// </summary>
    private List<bool> levelEnded = new List<bool>();
    private bool menuDisplayed;
    private Player player;
    private Camera cam;
    private GameObject menu;
    /// <summary>
    /// Time.time when the current level was entered going forward; going back does not reset it.
    /// </summary>
    private float levelStartTime;



    /// <summary>
    /// The setter only stores the flag; unlike ToggleMenu it neither shows the menu nor changes
    /// Time.timeScale.
    /// </summary>
    public bool MenuDisplayed {
        get
        {
            return menuDisplayed;
        }

        set
        {
            menuDisplayed = value;
        }
    }



    /*********************/
    /* Private functions */
    /*********************/

    private void Awake() {
        Instance = this;
        // All input reads and the key remapping in ToggleQwerty go through this Rewired player.
        player = ReInput.players.GetPlayer("Player");
        // Lookups by scene name or path; if an object is missing, GetComponent is called on null
        // and throws, so these objects must exist under these names.
        PlayerInstance = GameObject.Find("Player").GetComponent<PlayerController>();
        Background = GameObject.Find("Main Camera/Background").GetComponent<SpriteRenderer>();
        menu = GameObject.Find("Menu");
        menu.SetActive(false);

        currentLevel = startLevel;
        for (int i = 0; i < levels.Count - 1; i++)
        {
            levelEnded.Add(false);
        }

        // Time.timeScale persists across scene loads, so this clears a pause that ToggleMenu may
        // have left at 0.
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Start runs after every Awake, so each LevelController has already computed its start
    /// direction in Init before GetStartPosition is used here.
    /// </summary>
    private void Start() {
        // The camera sits at z = -10 to stay in front of the 2D scene; MoveCameraTo keeps the same
        // depth.
        Camera.main.transform.position = new Vector3(levels[currentLevel].transform.position.x, levels[currentLevel].transform.position.y, -10);
        PlayerInstance.transform.position = levels[currentLevel].GetStartPosition();
        Background.color = levels[currentLevel].levelColor;
        levelStartTime = Time.time;
    }

    private void Update() {

        // Moving forward needs both conditions: x past the level's right edge and the player on
        // this level's end wave. Example: in level 1 the right edge is 9.6 + 19.2 = 28.8.
        if (currentLevel < levels.Count - 1)
        {
            if (PlayerInstance.transform.position.x > (9.6f + 19.2 * currentLevel) && levels[currentLevel].waveEnd == PlayerInstance.GetCurrentWave())
            {
                GoToNextLevel();
            }
        }

        if (currentLevel > 0)
        {
            // Going back mirrors this with the left edge and the start wave; in level 1 the left
            // edge is -9.6 + 19.2 = 9.6, which is level 0's right edge.
            if (PlayerInstance.transform.position.x < (-9.6f + 19.2 * currentLevel) && levels[currentLevel].waveStart == PlayerInstance.GetCurrentWave())
            {
                GoToPreviousLevel();
            }
        }

        // These checks run after the level switches, so a player who crossed an edge while on the
        // right wave is already measured against the new level's bounds. Otherwise, leaving ±5.4
        // vertically or the level's edges horizontally counts as a loss.
        if (!PlayerInstance.IsDyingOrRespawning())
        {
            if (PlayerInstance.transform.position.y > (5.4f) || PlayerInstance.transform.position.y < (- 5.4f))
            {
                PlayerInstance.OnLose();
            }

            if (PlayerInstance.transform.position.x < (-9.6f + 19.2 * currentLevel) || PlayerInstance.transform.position.x > (9.6f + 19.2 * currentLevel))
            {
                PlayerInstance.OnLose();
            }
        }

        if (player.GetButtonDown(PlayerInput.Menu))
        {
            ToggleMenu();
        }
    }

    /// <summary>
    /// A time scale of 0 also stops Time.time, WaitForSeconds and all scaled motion until the menu
    /// is toggled off.
    /// </summary>
    private void ToggleMenu()
    {
        menuDisplayed = !menuDisplayed;
        menu.SetActive(menuDisplayed);
        Time.timeScale = (menuDisplayed ? 0 : 1);
    }

    /// <summary>
    /// Swaps the keyboard bindings of the two movement actions between Z/Q and W/A. Each replaced
    /// binding keeps its element map id and axis contribution, so the new key moves in the same
    /// direction. Only bindings currently on the source key change, so a second call with the same
    /// value finds nothing to replace.
    /// </summary>
    public void ToggleQwerty(bool enabled)
    {
        if (enabled)
        {
            foreach (ActionElementMap map in player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).GetElementMapsWithAction(PlayerInput.MoveVertical))
            {
                if (map.keyCode == KeyCode.Z)
                {
                    player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).ReplaceElementMap(new ElementAssignment(KeyCode.W, ModifierKeyFlags.None, ReInput.mapping.GetActionId(PlayerInput.MoveVertical), map.axisContribution, map.id));
                }
            }

            foreach (ActionElementMap map in player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).GetElementMapsWithAction(PlayerInput.MoveHorizontal))
            {
                if (map.keyCode == KeyCode.Q)
                {
                    player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).ReplaceElementMap(new ElementAssignment(KeyCode.A, ModifierKeyFlags.None, ReInput.mapping.GetActionId(PlayerInput.MoveHorizontal), map.axisContribution, map.id));
                }
            }
        }
        else
        {
            foreach (ActionElementMap map in player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).GetElementMapsWithAction(PlayerInput.MoveVertical))
            {
                if (map.keyCode == KeyCode.W)
                {
                    player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).ReplaceElementMap(new ElementAssignment(KeyCode.Z, ModifierKeyFlags.None, ReInput.mapping.GetActionId(PlayerInput.MoveVertical), map.axisContribution, map.id));
                }
            }

            foreach (ActionElementMap map in player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).GetElementMapsWithAction(PlayerInput.MoveHorizontal))
            {
                if (map.keyCode == KeyCode.A)
                {
                    player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0).ReplaceElementMap(new ElementAssignment(KeyCode.Q, ModifierKeyFlags.None, ReInput.mapping.GetActionId(PlayerInput.MoveHorizontal), map.axisContribution, map.id));
                }
            }
        }
    }

    private void GoToNextLevel()
    {
        // Keeps currentLevel inside the list even if called apart from Update, which already
        // checks the same bound.
        if (currentLevel >= (levels.Count - 1))
        {
            return;
        }

        previousLevel = currentLevel;
        currentLevel++;

        // Stops any camera move or colour fade still running from an earlier switch, so the new
        // coroutines do not fight over the camera and background.
        StopAllCoroutines();
        StartCoroutine(MoveCameraTo(levels[currentLevel].transform.position));
        StartCoroutine(ChangeColor());

        // Clears the entered level's ended flag, even if it was set on an earlier visit.
        levels[currentLevel].SetLevelEnded(false);
        FadeAllWaves();

        // Analytics get one report per level, on its first forward exit, with the time since it
        // was entered. Leaving the second-to-last level also reports the end of the game with the
        // total Time.time.
        if (!levelEnded[previousLevel])
        {
            levelEnded[previousLevel] = true;
            AnalyticsManager.OnLevelEnded(previousLevel, Time.time - levelStartTime);

            if (previousLevel == levels.Count - 2)
            {
                AnalyticsManager.OnGameEnded(Time.time);
            }
        }

        levelStartTime = Time.time;
    }

    /// <summary>
    /// Mirror of GoToNextLevel without the analytics or the timer reset.
    /// </summary>
    private void GoToPreviousLevel()
    {
        if (currentLevel <= 0)
        {
            return;
        }

        previousLevel = currentLevel;
        currentLevel--;

        StopAllCoroutines();
        StartCoroutine(MoveCameraTo(levels[currentLevel].transform.position));
        StartCoroutine(ChangeColor());

        levels[currentLevel].SetLevelEnded(false);
        FadeAllWaves();
    }

    /// <summary>
    /// Fades Background from its colour at the start to the current level's colour. Example: with
    /// changeColorSpeed 2 at 60 fps, each frame adds about 0.033, so the fade ends after about 30
    /// frames, half a second.
    /// </summary>
    private IEnumerator ChangeColor()
    {
        float distance = 0;
        Color initialColor = Background.color;

        while (distance < 1.0f)
        {
            distance += changeColorSpeed * Time.smoothDeltaTime;
            Background.color = Color.Lerp(initialColor, levels[currentLevel].levelColor, distance);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Cubic ease-out: progress = 1 - (1 - t)^3, where t = elapsed / camTravelDuration. Example:
    /// halfway, t = 0.5 gives 1 - 0.125 = 0.875, so most of the travel happens early.
    /// </summary>
    private IEnumerator MoveCameraTo(Vector3 pos)
    {
        Vector3 initialPos = Camera.main.transform.position;
        // Moves the target 10 units back on z, the same depth set in Start.
        pos += new Vector3(0, 0, -10);

        float moveStartTime = Time.time;
        // The loop exits before progress reaches 1, so the camera is set on pos after it.
        while ((Time.time - moveStartTime) < (camTravelDuration))
        {
            float progress = (Time.time - moveStartTime) / camTravelDuration;
            progress = 1 - progress;
            progress = progress * progress * progress;
            progress = 1 - progress;
            progress = progress > 1 ? 1 : progress;

            Camera.main.transform.position = Vector3.Lerp(initialPos, pos, progress);
            yield return new WaitForEndOfFrame();
        }

        Camera.main.transform.position = pos;
    }

    /***********************/
    /* Interface functions */
    /***********************/

    public Vector3 GetResetPosition()
    {
        // The respawn point is the current level's start point on its start wave.
        return levels[currentLevel].GetStartPosition();
    }

    public void ReachLevelGoal()
    {
        levels[currentLevel].SetLevelEnded(true);
        GameEvents.GoalReached();
    }

    /// <summary>
    /// Finds waves by the Wave tag on each call; each tagged object needs a WaveController or
    /// GetComponent returns null here. Static waves are left as they are and all other types get
    /// FadeWave(2).
    /// </summary>
    public void FadeAllWaves()
    {
        GameObject[] waveObjects = GameObject.FindGameObjectsWithTag("Wave");
        foreach (GameObject waveObj in waveObjects)
        {
            if (waveObj.GetComponent<WaveController>().type != WaveType.Static)
            {
                waveObj.GetComponent<WaveController>().FadeWave(2);
            }
        }
    }

    /// <summary>
    /// Counterpart of FadeAllWaves: only static waves are reset.
    /// </summary>
    public void ResetStaticWaves()
    {
        GameObject[] waveObjects = GameObject.FindGameObjectsWithTag("Wave");
        foreach (GameObject waveObj in waveObjects)
        {
            if (waveObj.GetComponent<WaveController>().type == WaveType.Static)
            {
                waveObj.GetComponent<WaveController>().ResetWave();
            }
        }
    }

    /// <summary>
    /// Generators with a zero or negative autoGenerateFrequency are skipped.
    /// </summary>
    public void ResetWaveGeneratorAutoTimer()
    {
        GameObject[] generatorObjects = GameObject.FindGameObjectsWithTag("WaveGenerator");
        foreach (GameObject generatorObj in generatorObjects)
        {
            if (generatorObj.GetComponent<WaveGenerator>().autoGenerateFrequency > 0)
            {
                generatorObj.GetComponent<WaveGenerator>().ResetAutoGenerateTimer();
            }
        }
    }

    public LevelController GetCurrentLevelController()
    {
        return levels[currentLevel];
    }

    public int GetCurrentLevelNum()
    {
        return currentLevel;
    }

    public int GetPreviousLevelNum()
    {
        return previousLevel;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Faster waves go with thinner lines in GetThicknessValue: Slow pairs 0.5 speed with 0.2
    /// thickness, Quick pairs 3.0 with 0.05. Unknown values fall back to the Normal figures.
    /// </summary>
    public static float GetSpeedValue(WaveSpeed speed)
    {
        switch (speed)
        {
            case WaveSpeed.Slow:
                return 0.50f;
            case WaveSpeed.Normal:
                return 1.50f;
            case WaveSpeed.Quick:
                return 3.0f;
            default:
                return 1.50f;
        }
    }

    public static float GetThicknessValue(WaveSpeed speed)
    {
        switch (speed)
        {
            case WaveSpeed.Slow:
                return 0.2f;
            case WaveSpeed.Normal:
                return 0.1f;
            case WaveSpeed.Quick:
                return 0.05f;
            default:
                return 0.1f;
        }
    }

    /// <summary>
    /// From VeryShort to Long each step doubles the range (2.75, 5.5, 11, 22); VeryVeryShort is
    /// 1.4, about half of VeryShort, and unknown values use Medium.
    /// </summary>
    public static float GetRangeValue(WaveRange range)
    {
        switch (range)
        {
            case WaveRange.VeryVeryShort:
                return 1.4f;
            case WaveRange.VeryShort:
                return 2.75f;
            case WaveRange.Short:
                return 5.5f;
            case WaveRange.Medium:
                return 11;
            case WaveRange.Long:
                return 22;
            default:
                return 11;
        }
    }

    /// <summary>
    /// Gold is fixed to yellow; the other types use the colours set in the inspector, with Classic
    /// as the fallback.
    /// </summary>
    public Color GetWaveColor(WaveType type)
    {
        switch (type)
        {
            case WaveType.Classic:
                return classicColor;
            case WaveType.Freeze:
                return freezeColor;
            case WaveType.Static:
                return staticColor;
            case WaveType.Kill:
                return killColor;
            case WaveType.BulletTime:
                return bulletTimeColor;
            case WaveType.Gold:
                return Color.yellow;
            default:
                return classicColor;
        }
    }
}

/*
 * Runs the tutorial level as a sequence. A goal sprite fades to each point in playerGoalPos in
 * turn, and reaching one moves it to the next, with key highlights and wave hints near the end.
 * After the last point the goal hides, the wave generator and end wave appear, and a mouse hint
 * blinks until the generator reports a wave. Music starts when the player reaches the current
 * level's end wave; if the current level stops being this one, the tutorial stops and the title
 * generator appears. StopCoroutine with a name only affects coroutines started by that name, so
 * the blinks and hint fades are started by string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutoController : LevelController {

    public GameObject waveGenerator;
    public GameObject endWave;
    public SpriteRenderer inputTuto;
    public SpriteRenderer inputTutoChild;
    public Text disclaimer;
    public GameObject waveTuto;
    public GameObject waveTuto2;
    public GameObject titleGenerator;
    public List<Vector3> playerGoalPos;
    public Sprite mouse;
    public Sprite mouseClick;

    private PlayerController player;
    private SpriteRenderer keyUp;
    private SpriteRenderer keyDown;
    private SpriteRenderer keyLeft;
    private SpriteRenderer keyRight;
    private bool musicStarted;
    private bool lastGoalEnabled = false;
    /// <summary>
    /// Index into playerGoalPos. It reaches Count after the last goal, and stays in range only
    /// because goalEnabled is false by then.
    /// </summary>
    private int currentGoalNum = 0;
    /// <summary>
    /// True only after the goal sprite has faded out and moved, so a goal cannot be hit while it is
    /// being replaced.
    /// </summary>
    private bool goalEnabled;
    private SpriteRenderer goalSpriteRenderer;
    /// <summary>
    /// Seconds for a full alpha fade; each fade changes alpha by smoothDeltaTime / fadeDuration per
    /// frame.
    /// </summary>
    public float fadeDuration = 1;
    private bool tutoEnabled = true;

    protected override void Init()
    {
        base.Init();
        player = GameManager.PlayerInstance;
        goalSpriteRenderer = GameObject.Find("Tuto/Goal").GetComponent<SpriteRenderer>();
        keyUp = GameObject.Find("KeyboardInput/Up").GetComponent<SpriteRenderer>();
        keyDown = GameObject.Find("KeyboardInput/Down").GetComponent<SpriteRenderer>();
        keyLeft = GameObject.Find("KeyboardInput/Left").GetComponent<SpriteRenderer>();
        keyRight = GameObject.Find("KeyboardInput/Right").GetComponent<SpriteRenderer>();
        waveGenerator.SetActive(false);
        endWave.SetActive(false);
        waveTuto.SetActive(false);
        waveTuto2.SetActive(false);
        titleGenerator.SetActive(false);
        // The first goal also fades out first; goalEnabled stays false until the goal is in place.
        StartCoroutine(ChangeGoal(playerGoalPos[currentGoalNum]));
    }

    private void Update()
    {
        // goalEnabled is tested first, which also keeps the index valid once every goal is done.
        if (goalEnabled && Vector3.Distance(playerGoalPos[currentGoalNum], player.transform.position) < 0.2f)
        {
            goalEnabled = false;
            currentGoalNum += 1;
            if (currentGoalNum < playerGoalPos.Count)
            {
                // Stops every coroutine on this component before the next goal's sequence starts.
                StopAllCoroutines();
                StartCoroutine(ChangeGoal(playerGoalPos[currentGoalNum]));
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(DisplayClickWaveGoal());
            }
        }

        // Fires once, when the newly shown generator first reports a wave: the click hint stops
        // blinking and fades out.
        if (!lastGoalEnabled && waveGenerator.activeSelf && waveGenerator.GetComponent<WaveGenerator>().HasGeneratedWave())
        {
            lastGoalEnabled = true;
            StopCoroutine("StartClickAnimation");
            StopCoroutine("FadeInInputTuto");
            StartCoroutine("FadeOutInputTuto");
        }

        // Fires once, when the player stands on the current level's end wave: it starts the game
        // music, fades the disclaimer and blinks the right key.
        if (!musicStarted && GameManager.Instance.GetCurrentLevelController().waveEnd == player.GetCurrentWave())
        {
            musicStarted = true;
            SoundManager.Instance.StartGameMusic();
            StartCoroutine("FadeOutDisclaimer");
            StartCoroutine("StartPushKeyAnimation", keyRight);
        }

        // Disable tuto if player skipped the level
        if (tutoEnabled && this.gameObject != GameManager.Instance.GetCurrentLevelController().gameObject)
        {
            // Runs once; stopping everything leaves the sprites at whatever alpha and colour they
            // had.
            tutoEnabled = false;
            StopAllCoroutines();
            titleGenerator.SetActive(true);
        }
    }

    

	/// <summary>
	/// Hides the goal, moves it, then shows it again; the move waits for the fade-out so the jump
	/// is not visible. The index tests pick hints for the last three goals: with 5 goals, index 2
	/// shows the wave hints, 3 blinks the left key and 4 switches back to the right key.
	/// </summary>
	private IEnumerator ChangeGoal(Vector3 goalPos)
    {
        yield return StartCoroutine("FadeOut", goalSpriteRenderer);

        if (currentGoalNum == playerGoalPos.Count - 3)
        {
            waveTuto.SetActive(true);
            waveTuto2.SetActive(true);
        }
        else if(currentGoalNum == playerGoalPos.Count - 2)
        {
            StartCoroutine("StartPushKeyAnimation", keyLeft);
        }
        else if (currentGoalNum == playerGoalPos.Count - 1)
        {
            // Resets all keys to white; the next call greys them again and blinks only the right
            // key.
            StopPushKeyAnimation();
            StartCoroutine("StartPushKeyAnimation", keyRight);
        }

        goalEnabled = true;
        goalSpriteRenderer.transform.position = goalPos;
        StartCoroutine("FadeIn", goalSpriteRenderer);
    }

    /// <summary>
    /// Turns the key hint into a mouse hint: it swaps in the mouse sprites and places them, fades
    /// the hint in fully, and only then starts the click blink.
    /// </summary>
    private IEnumerator DisplayClickWaveGoal()
    {
        StopPushKeyAnimation();
        yield return StartCoroutine("FadeOut", goalSpriteRenderer);
        waveGenerator.SetActive(true);
        endWave.SetActive(true);
        inputTuto.sprite = mouse;
        inputTuto.transform.position = new Vector3(0, 1.25f, 0);
        inputTutoChild.sprite = mouseClick;
        inputTutoChild.transform.localPosition = new Vector3(-0.2f, 0.32f, 0);
        yield return StartCoroutine("FadeInInputTuto");
        StartCoroutine("StartClickAnimation");
    }

    /// <summary>
    /// Loops until stopped by name: 0.6 s in the static colour, then 1.2 s white. WaitForSeconds
    /// uses scaled time, so the blink freezes while the menu pauses the game.
    /// </summary>
    private IEnumerator StartClickAnimation()
    {
        while (true)
        {
            inputTutoChild.color = GameManager.Instance.staticColor;
            yield return new WaitForSeconds(0.6f);
            inputTutoChild.color = Color.white;
            yield return new WaitForSeconds(1.2f);
        }
    }

    private IEnumerator StartPushKeyAnimation(SpriteRenderer keySprite)
    {
        // All keys are greyed first so only keySprite stands out.
        keyUp.color = new Color(0.33f, 0.33f, 0.33f);
        keyDown.color = new Color(0.33f, 0.33f, 0.33f);
        keyLeft.color = new Color(0.33f, 0.33f, 0.33f);
        keyRight.color = new Color(0.33f, 0.33f, 0.33f);

        while (true)
        {
            keySprite.color = GameManager.Instance.staticColor;
            yield return new WaitForSeconds(0.6f);
            keySprite.color = Color.white;
            yield return new WaitForSeconds(1.2f);
        }
    }

    private void StopPushKeyAnimation()
    {
        // Stops every coroutine started under this name, then restores all keys to white.
        StopCoroutine("StartPushKeyAnimation");
        keyUp.color = Color.white;
        keyDown.color = Color.white;
        keyLeft.color = Color.white;
        keyRight.color = Color.white;
    }

    /// <summary>
    /// The child gets the parent's whole colour, RGB included, so both fade together and any blink
    /// colour on the child is overwritten on each frame.
    /// </summary>
    private IEnumerator FadeInInputTuto()
    {
        while (inputTuto.color.a < 1)
        {
            Color c = inputTuto.color;
            c.a += 1 / fadeDuration * Time.smoothDeltaTime;
            inputTuto.color = c;
            inputTutoChild.color = c;
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeOutInputTuto()
    {
        while (inputTuto.color.a > 0)
        {
            Color c = inputTuto.color;
            c.a -= 1 / fadeDuration * Time.smoothDeltaTime;
            inputTuto.color = c;
            inputTutoChild.color = c;
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeIn(SpriteRenderer sprite)
    {
        // With fadeDuration 1, alpha rises by about smoothDeltaTime per frame, so a full fade
        // takes about one second of game time.
        while (sprite.color.a < 1)
        {
            Color c = sprite.color;
            c.a += 1 / fadeDuration * Time.smoothDeltaTime;
            sprite.color = c;
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeOut(SpriteRenderer sprite)
    {
        while (sprite.color.a > 0)
        {
            Color c = sprite.color;
            c.a -= 1 / fadeDuration * Time.smoothDeltaTime;
            sprite.color = c;
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeOutDisclaimer()
    {
        // Same stepping as FadeOut, applied to the UI text's alpha.
        while (disclaimer.color.a > 0)
        {
            Color c = disclaimer.color;
            c.a -= 1 / fadeDuration * Time.smoothDeltaTime;
            disclaimer.color = c;
            yield return new WaitForEndOfFrame();
        }
    }
}

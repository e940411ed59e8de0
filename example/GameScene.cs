/*
 * Builds the whole scene in code and hands its top-level objects to the scene loader. The
 * constructor makes the ring and fly prefabs first, because the Generator helper and the nest read
 * them. It then makes the managers, camera, player, cursor and frame, then the three levels from
 * left to right, each level taking the previous level's end ring as its own start ring. Load is
 * called after the constructor: it sets the input actions and key bindings, then loads the roots
 * gathered at the end of the constructor, which wakes them in that order.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scene and prefabs, built in code as the scene file would hold them, with blank
/// placeholders for every sprite, texture and clip. Three levels sit 19.2 apart on x: the
/// tutorial, a level with every kind of generator, and the credits. Neighbouring levels share the
/// static ring across their border.
/// </summary>
public class GameScene
{
    public readonly GameManager gameManager;
    public readonly PlayerController player;
    public readonly SoundManager soundManager;
    public readonly CustomCursor cursor;
    public readonly TutoController tuto;
    public readonly LevelController level1;
    public readonly CreditController credits;
    public readonly WaveGenerator classicGenerator;
    public readonly WaveGenerator bulletTimeGenerator;
    public readonly WaveGenerator activeGenerator;
    public readonly WaveGenerator killGenerator;
    public readonly WaveGenerator nest;
    public readonly EntitySoundBank flySounds;
    public readonly GameObject wavePrefab;
    public readonly GameObject flyPrefab;
    /// <summary>
    /// Top-level objects passed to SceneManager.LoadScene, in the order they wake; the two prefabs
    /// are left out of it.
    /// </summary>
    private readonly GameObject[] roots;

    public GameScene()
    {
        // Made before any Generator call, since Generator copies this field into each generator it
        // builds; made later, those generators would keep a null prefab.
        wavePrefab = Ring("Wave", WaveType.Classic, null, 0, 0, 0);
        flyPrefab = Make("Mouche", null, 0, 0);
        flyPrefab.AddComponent<MoucheController>();
        // SceneManager's mouse messages hit-test BoxCollider2D components, so this half-unit
        // square is the area in which a fly can be clicked.
        flyPrefab.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        // Animation events are sent by name to the fly's scripts, and a name that no method
        // carries does nothing, so a misspelt event here fails silently.
        flyPrefab.AddComponent<Animator>().states = new List<AnimatorState>
        {
            new AnimatorState { name = "Gold", length = 1f, animationEvent = "OnGoldAnimEnded" },
            new AnimatorState { name = "Dead", length = 0.5f, animationEvent = "DestroyFly" }
        };
        Sprite("Sprite", flyPrefab.transform, 0, 0, 1);

        GameObject manager = Make("GameManager", null, 0, 0);
        gameManager = manager.AddComponent<GameManager>();
        gameManager.classicColor = new Color(0.9f, 0.9f, 1f);
        gameManager.freezeColor = new Color(0.4f, 0.8f, 1f);
        gameManager.staticColor = new Color(0.6f, 0.6f, 0.6f);
        gameManager.killColor = new Color(1f, 0.2f, 0.2f);
        gameManager.bulletTimeColor = new Color(0.7f, 0.3f, 1f);

        GameObject camera = Make("Main Camera", null, 0, 0);
        // Camera.main looks the camera up by this tag; without it, the host's point and click
        // commands and each frame's mouse messages have no camera to use.
        camera.tag = "MainCamera";
        // Half the view height: 5.4 gives a view 10.8 units tall, which at a 16:9 aspect is 19.2
        // wide, the distance between neighbouring levels.
        camera.AddComponent<Camera>().orthographicSize = 5.4f;
        camera.AddComponent<BloomOptimized>();
        camera.AddComponent<CameraBloom>();
        // The background is a child of the camera, so it moves with it; CameraResizer reaches it
        // through this field.
        camera.AddComponent<CameraResizer>().backgroundSprite = Sprite("Background", camera.transform, 0, 0, 1).gameObject;

        player = Make("Player", null, 0, 0).AddComponent<PlayerController>();
        GameObject menu = Make("Menu", null, 0, 0);

        soundManager = Make("SoundManager", null, 0, 0).AddComponent<SoundManager>();
        // Two sources on one object, so setting the music's clip and loop flag leaves the one-shot
        // effects on fxSource alone.
        soundManager.fxSource = soundManager.gameObject.AddComponent<AudioSource>();
        soundManager.musicSource = soundManager.gameObject.AddComponent<AudioSource>();
        soundManager.waveBirthVeryLow = Clip("waveBirthVeryLow");
        soundManager.waveBirthMedium = Clip("waveBirthMedium");
        soundManager.waveBirthVeryHigh = Clip("waveBirthVeryHigh");
        soundManager.playerReachesGold = Clip("playerReachesGold");
        soundManager.gameMusic = Clip("gameMusic");

        cursor = Make("Cursor", null, 0, 0).AddComponent<CustomCursor>();
        cursor.cursorTextures = new List<Texture2D>();
        for (int i = 0; i < 4; i++)
        {
            cursor.cursorTextures.Add(new Texture2D { name = "cursor" + i });
        }
        GameObject frame = Sprite("Frame", null, 0, 0, 1).gameObject;
        frame.AddComponent<LevelColoredObject>();

        // Level 0: the tutorial. Its goal points lie on its start ring; its generator, at the ring's
        // centre, sends the player to the end ring.
        GameObject tutoObj = Make("Tuto", null, 0, 0);
        tuto = tutoObj.AddComponent<TutoController>();
        tuto.levelColor = new Color(0.1f, 0.12f, 0.25f);
        // The start ring is static, centred at (-5, 0) with radius 2, and the tutorial's generator
        // below sits on the same centre.
        tuto.waveStart = Ring("Wave Start", WaveType.Static, tutoObj.transform, -5, 0, 2);
        // Four points on the start ring, by angle counterclockwise from +x: 60 degrees gives (-5 +
        // 2 cos 60, 2 sin 60) = (-4, 1.73), and 120 gives (-6, 1.73).
        tuto.playerGoalPos = new List<Vector3> { OnRing(-5, 0, 2, 60), OnRing(-5, 0, 2, 120), OnRing(-5, 0, 2, 160), OnRing(-5, 0, 2, 20) };
        Sprite("Goal", tutoObj.transform, 0, 0, 0);
        GameObject keys = Make("KeyboardInput", tutoObj.transform, 0, 3.5f);
        foreach (string key in new[] { "Up", "Down", "Left", "Right" })
        {
            Sprite(key, keys.transform, 0, 3.5f, 1);
        }
        // Frequency 0, as for the classic, bullet time, active and nest generators; only the kill
        // and gold generators get a nonzero autoGenerateFrequency.
        tuto.waveGenerator = Generator("WaveGenerator", tutoObj.transform, -5, 0, WaveType.Classic, 0).gameObject;
        // One ring under two fields. Centred at 9.6, halfway between the tutorial at 0 and level 1
        // at 19.2, its radius of 5 reaches into both levels, and level 1 uses it as its start
        // ring.
        tuto.endWave = tuto.waveEnd = Ring("Wave End", WaveType.Static, tutoObj.transform, 9.6f, 0, 5);
        tuto.inputTuto = Sprite("InputTuto", tutoObj.transform, 0, 1.25f, 0);
        // Child of InputTuto, but its coordinates are world ones, like every position in this
        // file, since Make sets the position after the parent.
        tuto.inputTutoChild = Sprite("Click", tuto.inputTuto.transform, -0.2f, 1.57f, 0);
        tuto.disclaimer = Make("Disclaimer", tutoObj.transform, 0, -4).AddComponent<Text>();
        tuto.waveTuto = Sprite("WaveTuto", tutoObj.transform, -5, 0, 1).gameObject;
        tuto.waveTuto2 = Sprite("WaveTuto2", tutoObj.transform, 5, 0, 1).gameObject;
        tuto.titleGenerator = Sprite("TitleGenerator", tutoObj.transform, 0, 4, 1).gameObject;
        // These two sprites are held only as values and sit on no renderer.
        tuto.mouse = new Sprite { name = "Mouse" };
        tuto.mouseClick = new Sprite { name = "MouseClick" };

        // Level 1: the classic generator sends the player from the start ring to the end ring; the
        // kill rings guard the lower part of the start ring and the way from the nest to it.
        GameObject level1Obj = Make("Level 1", null, 19.2f, 0);
        level1 = level1Obj.AddComponent<LevelController>();
        level1.levelColor = new Color(0.1f, 0.25f, 0.15f);
        // PlayerController respawns the player on the current level's waveStart, so in level 1 the
        // player respawns on the ring that ended the tutorial.
        level1.waveStart = tuto.waveEnd;
        // 28.8 is the border between level 1 at 19.2 and the credits at 38.4; the credits take
        // this ring as their start.
        level1.waveEnd = Ring("Wave End", WaveType.Static, level1Obj.transform, 28.8f, 0, 5);
        classicGenerator = Generator("WaveGenerator Classic", level1Obj.transform, 13, 0, WaveType.Classic, 0);
        classicGenerator.waveRange = WaveRange.Long;
        bulletTimeGenerator = Generator("WaveGenerator BulletTime", level1Obj.transform, 16.5f, 2, WaveType.BulletTime, 0);
        activeGenerator = Generator("WaveGenerator Active", level1Obj.transform, 19.2f, 2.5f, WaveType.ActiveWave, 0);
        activeGenerator.waveRange = WaveRange.Short;
        killGenerator = Generator("WaveGenerator Kill", level1Obj.transform, 16, -3.5f, WaveType.Kill, 0.5f);
        killGenerator.waveRange = WaveRange.VeryShort;
        nest = Generator("WaveGenerator Nest", level1Obj.transform, 21, -3.5f, WaveType.Classic, 0);
        nest.waveRange = WaveRange.VeryShort;
        nest.isNest = true;
        nest.nestHitNum = 3;
        nest.animalPrefab = flyPrefab;
        // The sound bank is a ScriptableObject, not a GameObject, so it is kept in flySounds and
        // not among the roots.
        nest.animalSounds = flySounds = ScriptableObject.CreateInstance<EntitySoundBank>();
        flySounds.generatorClick = new[] { Clip("nestClick1"), Clip("nestClick2"), Clip("nestClick3") };
        flySounds.generatorOpen = Clip("nestOpen");
        flySounds.entityClick = Clip("flyClick");
        flySounds.entityLife = Clip("flyLife");
        flySounds.entityDeath = Clip("flyDeath");
        flySounds.entityBlossom = Clip("flyBlossom");
        FlyGeneratorJiggleBehavior jiggle = ScriptableObject.CreateInstance<FlyGeneratorJiggleBehavior>();
        // Finds the Ball child that Generator made for the nest and adds a Jiggle state to its
        // Animator; the state fires no event and runs the jiggle behaviour instead. This line must
        // follow the nest's Generator call.
        nest.transform.FindChild("Ball").GetComponent<Animator>().states.Add(new AnimatorState { name = "Jiggle", length = 1f, behaviours = { jiggle } });

        // Level 2, the last: the credits, where the fly can be saved at the gold generator.
        GameObject creditsObj = Make("Credits", null, 38.4f, 0);
        credits = creditsObj.AddComponent<CreditController>();
        credits.levelColor = new Color(0.05f, 0.05f, 0.05f);
        credits.waveStart = level1.waveEnd;
        credits.subscribeButton = Make("Subscribe", creditsObj.transform, 38.4f, -4);
        credits.goldenSubscribeButton = Make("Golden Subscribe", creditsObj.transform, 38.4f, -4);
        credits.GetBonus = Make("Bonus", creditsObj.transform, 38.4f, 4);
        credits.goldGenerator = Generator("WaveGenerator Gold", creditsObj.transform, 38.4f, 0, WaveType.Gold, 0.5f);
        credits.goldGenerator.waveColor = new Color(1f, 0.84f, 0f);

        // The order of this list is the order of the levels: tutorial, level 1, credits.
        gameManager.levels = new List<LevelController> { tuto, level1, credits };
        roots = new[] { manager, camera, player.gameObject, menu, soundManager.gameObject, cursor.gameObject, frame, tutoObj, level1Obj, creditsObj };
    }

    /// <summary>
    /// Loads the Input Manager's settings (AZERTY keys), then the scene, GameManager first.
    /// </summary>
    public void Load()
    {
        // AZERTY layout: Z and S drive the vertical axis, Q and D the horizontal one, and each key
        // counts +1 on its Positive pole and -1 on its Negative one. The action array's order
        // gives each action its id, and calling this again drops the bindings made before.
        ReInput.Initialize("Player", new[] { PlayerInput.Reset, PlayerInput.MoveHorizontal, PlayerInput.MoveVertical, PlayerInput.Click, PlayerInput.Menu },
            (ControllerType.Keyboard, PlayerInput.MoveVertical, KeyCode.Z, Pole.Positive),
            (ControllerType.Keyboard, PlayerInput.MoveVertical, KeyCode.S, Pole.Negative),
            (ControllerType.Keyboard, PlayerInput.MoveHorizontal, KeyCode.D, Pole.Positive),
            (ControllerType.Keyboard, PlayerInput.MoveHorizontal, KeyCode.Q, Pole.Negative),
            (ControllerType.Keyboard, PlayerInput.Menu, KeyCode.Escape, Pole.Positive),
            (ControllerType.Keyboard, PlayerInput.Reset, KeyCode.R, Pole.Positive),
            (ControllerType.Mouse, PlayerInput.Click, KeyCode.Mouse0, Pole.Positive));
        // Passes the roots in the order they were built, GameManager first, so its Awake runs
        // before the others'.
        SceneManager.LoadScene(roots);
    }

    /// <summary>
    /// Sets the parent before the position, so x and y are world coordinates, not offsets from the
    /// parent.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x, float y)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.position = new Vector3(x, y, 0);
        return o;
    }

    /// <summary>
    /// Point on a circle centred at (x, y), with the angle in degrees counterclockwise from +x;
    /// OnRing(-5, 0, 2, 20) is about (-3.12, 0.68).
    /// </summary>
    private static Vector3 OnRing(float x, float y, float radius, float degrees)
    {
        float angle = degrees * Mathf.PI / 180f;
        return new Vector3(x + radius * Mathf.Cos(angle), y + radius * Mathf.Sin(angle), 0);
    }

    private static SpriteRenderer Sprite(string name, Transform parent, float x, float y, float alpha)
    {
        SpriteRenderer sprite = Make(name, parent, x, y).AddComponent<SpriteRenderer>();
        // Alpha 0 makes the sprite invisible, as for Goal, InputTuto, Click and BallHover; every
        // other sprite here is opaque.
        sprite.color = new Color(1, 1, 1, alpha);
        sprite.sprite = new Sprite { name = name };
        return sprite;
    }

    private static AudioClip Clip(string name)
    {
        // A blank clip; its name is what the host prints when the sound plays.
        return new AudioClip { name = name };
    }

    /// <summary>
    /// A "Wave"-tagged ring: its shader child and, for gold rings, its particles.
    /// </summary>
    private static GameObject Ring(string name, WaveType type, Transform parent, float x, float y, float radius)
    {
        // Every ring, whatever its type, gets both the Shader and the Particles child, placed at
        // the ring's centre.
        GameObject ring = Make(name, parent, x, y);
        // PlayerController finds rings by this tag, so a ring without it can never be ridden.
        ring.tag = "Wave";
        WaveController wave = ring.AddComponent<WaveController>();
        wave.type = type;
        wave.currentRadius = radius;
        GameObject shader = Make("Shader", ring.transform, x, y);
        shader.AddComponent<WaveShaderController>();
        shader.AddComponent<MeshRenderer>();
        Make("Particles", ring.transform, x, y).AddComponent<ParticleSystem>();
        return ring;
    }

    /// <summary>
    /// A "WaveGenerator"-tagged generator of its level, with Ball, BallHover and Tige sprites.
    /// </summary>
    private WaveGenerator Generator(string name, Transform level, float x, float y, WaveType type, float frequency)
    {
        GameObject o = Make(name, level, x, y);
        o.tag = "WaveGenerator";
        // The collider is what the mouse hits to click a generator; its size is left at the
        // default.
        o.AddComponent<BoxCollider2D>();
        WaveGenerator generator = o.AddComponent<WaveGenerator>();
        generator.waveType = type;
        generator.autoGenerateFrequency = frequency;
        generator.wavePrefab = wavePrefab;
        // Ball carries the generator's only Animator, which is the one the nest's Jiggle state is
        // added to.
        Sprite("Ball", o.transform, x, y, 1).gameObject.AddComponent<Animator>();
        Sprite("BallHover", o.transform, x, y, 0);
        Sprite("Tige", o.transform, x, y, 1);
        return generator;
    }
}

/*
 * Plays the game end to end through Play. Each test builds a fresh scene, sometimes changing it or
 * a prefab through a lambda given to Play, then feeds it text commands: waits in seconds, clicks
 * and pointer moves at world coordinates, and held and released keys. It chains step lists such as
 * Play.TutoGoals and Play.ToLevel1 to reach later parts of the game. Assertions read scene
 * components, the camera, Time, Cursor and the sound and analytics names that Play records. Every
 * WaitFor result is asserted true, so each awaited condition has to come about.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// One test for each job of the game, played from the start's scene.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Alpha of the ring's shader colour, which the tests read as how far a ring or preview has
    /// faded.
    /// </summary>
    private static float Alpha(WaveController wave)
    {
        return wave.GetComponentInChildren<WaveShaderController>().GetWaveColor().a;
    }

    [Fact]
    public void StartPutsThePlayerOnTheStartRing()
    {
        Play play = new Play().Do("wait 0.1");
        // Vectors are compared through ToString, which rounds each coordinate to two decimals, so
        // tiny float drift in the computed positions does not fail the test.
        Assert.Equal(new Vector3(0, 0, -10).ToString(), Camera.main.transform.position.ToString());
        Assert.Equal("Wave Start", play.Ring);
        Assert.Equal(new Vector2(-3, 0).ToString(), play.Position.ToString());
        Assert.Equal(play.scene.tuto.levelColor, GameManager.Background.color);
        Assert.Null(GameObject.Find("Menu"));
    }

    [Fact]
    public void RingCarriesThePlayerThatMovesAlongIt()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0", "wait 2");
        WaveController ring = play.Player.GetCurrentWave().GetComponent<WaveController>();
        // The player sits on the circle: its distance from (-5, 0), the ring's centre, matches the
        // radius within 0.05.
        Assert.Equal(ring.currentRadius, Vector2.Distance(play.Position, new Vector2(-5, 0)), 0.05);
        Assert.True(ring.currentRadius > 2.5f);
        float y = play.Position.y;
        // Z, the default up key, moves the player along the ring: it stays on the circle but ends
        // more than 0.5 higher.
        play.Do("hold Z", "wait 0.3");
        Assert.Equal(ring.currentRadius, Vector2.Distance(play.Position, new Vector2(-5, 0)), 0.05);
        Assert.True(play.Position.y > y + 0.5f);
    }

    [Fact]
    public void PlayerTakesAPassingRingAndTheRingLeftWaits()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0", "wait 1.2");
        WaveController start = play.scene.tuto.waveStart.GetComponent<WaveController>();
        // The player starts 2 units from (-5, 0). 1.2 s after the click the growing ring has taken
        // it over, and the start ring it left stays disabled until a second later.
        Assert.Equal("Wave(Clone)", play.Ring);
        Assert.False(start.IsWaveEnabled());
        play.Do("wait 1");
        Assert.True(start.IsWaveEnabled());
        Assert.Equal("Wave(Clone)", play.Ring);
    }

    [Fact]
    public void ClickedGeneratorMakesARingWithItsSettings()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0");
        WaveController ring = Play.Rings(WaveType.Classic).Single();
        Assert.Equal((1.5f, 11f, 0.1f), (ring.speed, ring.range, ring.thickness));
        Assert.Equal(play.scene.gameManager.classicColor, ring.color);
        Assert.Equal("waveBirthMedium", Play.Sounds.Last());

        // Escape opens the menu, which ignores clicks (see MenuFreezesTimeAndIgnoresClicks), so
        // the second click adds no ring.
        play.Do("press Escape", "click -5 0", "wait 1");
        Assert.Single(Play.Rings(WaveType.Classic));
    }

    [Fact]
    public void HoverShowsAPreviewRingThatFadesInAndOut()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("point -5 0", "wait 1.5");
        // No ring has been clicked, so the one WaveController at x == -5 among untagged objects is
        // the preview; Single fails if there are none or several.
        WaveController preview = GameObject.FindGameObjectsWithTag("Untagged").Select(o => o.GetComponent<WaveController>())
            .Single(w => w != null && w.transform.position.x == -5);
        Assert.Equal(WaveType.Static, preview.type);
        // After 1.5 s of hovering the preview has radius 11, the range of a clicked ring from this
        // generator, at alpha 0.5.
        Assert.Equal(11f, preview.currentRadius, 2);
        Assert.Equal(0.5f, Alpha(preview));
        play.Do("point 0 -4", "wait 1");
        Assert.Equal(0f, Alpha(preview));
    }

    [Fact]
    public void AutoGeneratorFiresOnlyOnItsCurrentLevelUntilItEnds()
    {
        Play play = new Play().Do("wait 0.1");
        Assert.Empty(Play.Rings(WaveType.Kill));
        play.Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do("wait 0.1");
        Assert.NotEmpty(Play.Rings(WaveType.Kill));
        play.Do(Play.ToLevel1End).Do("wait 3");
        Assert.True(play.scene.level1.IsLevelEnded());
        // Three seconds after level 1 ends, every Kill ring the automatic generator made is gone.
        Assert.Empty(Play.Rings(WaveType.Kill));
    }

    [Fact]
    public void RingsFadeAndGoAndARiddenOneStopsFirst()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0", "wait 1.4", "hold Z", "wait 0.25", "release Z");
        WaveController ring = play.Player.GetCurrentWave().GetComponent<WaveController>();
        Assert.True(play.WaitFor(() => Alpha(ring) == 0));
        float radius = ring.currentRadius;
        Assert.True(radius < ring.range + 0.1f);
        play.Do("wait 0.5");
        // The ridden ring fades while its radius is still within 0.1 of its range. It grows for
        // half a second more, then over the next 0.1 s its radius changes by under 0.01.
        Assert.True(ring.currentRadius > radius);
        radius = ring.currentRadius;
        play.Do("wait 0.1");
        Assert.Equal(radius, ring.currentRadius, 0.01);
        // ring == null uses the stub's rule that a destroyed object equals null, so this waits for
        // the ring's Destroy, after which the player rides no ring.
        Assert.True(play.WaitFor(() => ring == null));
        Assert.Null(play.Ring);
    }

    [Fact]
    public void RiddenBulletTimeRingSlowsDown()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do("click 16.5 2");
        Assert.True(play.WaitFor(() => play.Ring == "Wave(Clone)"));
        WaveController ring = Play.Rings(WaveType.BulletTime).Single();
        float radius = ring.currentRadius;
        play.Do("wait 1");
        // While ridden, the bullet-time ring grows 0.05 in a second. Once the player is on another
        // wave after the click at (13, 0), it grows 1.5 a second, thirty times as fast.
        Assert.Equal(0.05f, ring.currentRadius - radius, 2);
        play.Do("click 13 0");
        Assert.True(play.WaitFor(() => play.Player.GetCurrentWave() != ring.gameObject));
        radius = ring.currentRadius;
        play.Do("wait 1");
        Assert.Equal(1.5f, ring.currentRadius - radius, 2);
    }

    [Fact]
    public void ActiveRingFiresEachManualGeneratorItPassesOnce()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do("click 19.2 2.5", "wait 4");
        // Four seconds after the click at (19.2, 2.5), the bullet-time generator has fired exactly
        // once, as the single BulletTime ring shows, while the classic generator and the nest have
        // not.
        Assert.True(play.scene.bulletTimeGenerator.HasGeneratedWave());
        Assert.Single(Play.Rings(WaveType.BulletTime));
        Assert.False(play.scene.classicGenerator.HasGeneratedWave());
        Assert.False(play.scene.nest.HasGeneratedWave());
    }

    [Fact]
    public void KillRingKillsThePlayerAndTheFly()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do(Play.Hatch);
        GameObject fly = play.Fly;
        // fly keeps its reference after Destroy and only comparisons treat it as null, so its
        // sprite can still be read: darkened to a red channel under 0.1.
        Assert.True(play.WaitFor(() => fly == null));
        Assert.True(fly.GetComponentInChildren<SpriteRenderer>().color.r < 0.1f);
        Assert.Contains("flyDeath", Play.Sounds);
        Assert.Single(Play.Events, e => e == "flyDies");
        // After 0.9 s of holding S the player dies, and the two WaitFor calls follow it through
        // dying and back out of respawning.
        play.Do("hold S", "wait 0.9", "release S");
        Assert.True(play.WaitFor(() => play.Player.IsDyingOrRespawning()));
        Assert.True(play.WaitFor(() => !play.Player.IsDyingOrRespawning()));
        play.Do("wait 0.05");
        Assert.Contains(Play.Rings(WaveType.Kill), ring => ring.currentRadius < 0.7f);
    }

    [Fact]
    public void ReachingTheGoalEndsTheLevelWithAFlash()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0");
        Assert.True(play.WaitFor(() => play.Ring == "Wave End"));
        BloomOptimized bloom = Camera.main.GetComponent<BloomOptimized>();
        Material material = play.scene.tuto.waveEnd.GetComponentInChildren<MeshRenderer>().material;
        Assert.True(play.scene.tuto.IsLevelEnded());
        // The flash turns bloom on at an intensity above 0.19 and widens the end ring's _WaveWidth
        // above 0.5. 1.1 s later bloom is off and the width is back at 0.1.
        Assert.True(bloom.enabled && bloom.intensity > 0.19f);
        Assert.True(material.GetFloat("_WaveWidth") > 0.5f);
        play.Do("wait 1.1");
        Assert.False(bloom.enabled);
        Assert.Equal(0.1f, material.GetFloat("_WaveWidth"));
    }

    [Fact]
    public void LevelsChangeOnTheSharedRingAndReportOnce()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1);
        Assert.Equal(1, play.scene.gameManager.GetCurrentLevelNum());
        Assert.Equal(19.2f, Camera.main.transform.position.x, 1);
        Assert.Equal(play.scene.level1.levelColor, GameManager.Background.color);
        play.Do("hold Q");
        Assert.True(play.WaitFor(() => play.scene.gameManager.GetCurrentLevelNum() == 0));
        // Q and D move the player left and right on the shared ring. 0.3 s after the switch back
        // to level 0, the camera's x is still between 0.1 and 19.
        play.Do("release Q", "wait 0.3");
        float x = Camera.main.transform.position.x;
        Assert.True(x > 0.1f && x < 19);
        play.Do("hold D", "wait 4", "release D");
        Assert.Equal(1, play.scene.gameManager.GetCurrentLevelNum());
        Assert.Single(Play.Events, e => e == "levelEnded");
    }

    [Fact]
    public void ResetRespawnsOnTheStartRing()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0", "wait 1.2", "press R");
        // R resets at once, leaving the player dying or respawning on no ring. 0.6 s later it is
        // back at (-3, 0) on the start ring, which is enabled again.
        Assert.True(play.Player.IsDyingOrRespawning());
        Assert.Null(play.Ring);
        play.Do("wait 0.6");
        Assert.False(play.Player.IsDyingOrRespawning());
        Assert.Equal("Wave Start", play.Ring);
        Assert.Equal(new Vector2(-3, 0).ToString(), play.Position.ToString());
        Assert.True(play.scene.tuto.waveStart.GetComponent<WaveController>().IsWaveEnabled());
    }

    [Fact]
    public void MenuFreezesTimeAndIgnoresClicks()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("press Escape");
        float time = Time.time;
        play.Do("click -5 0", "wait 1");
        Assert.NotNull(GameObject.Find("Menu"));
        // Time.time has not moved during a second of waiting, so scaled time is stopped while the
        // menu shows, and the click made no Classic ring.
        Assert.Equal(time, Time.time);
        Assert.Empty(Play.Rings(WaveType.Classic));
        play.Do("press Escape", "wait 1");
        Assert.Null(GameObject.Find("Menu"));
        Assert.True(Time.time > time + 0.9f);
    }

    [Fact]
    public void QwertyMovesWithWAndA()
    {
        Play play = new Play().Do("wait 0.1", "qwerty on", "hold Z", "wait 0.3", "release Z");
        Assert.Equal(new Vector2(-3, 0).ToString(), play.Position.ToString());
        play.Do("hold W", "wait 0.3", "release W");
        Assert.True(play.Position.y > 0.5f);
        play.Do("qwerty off", "hold W", "wait 0.3", "release W");
        // y is read after W has been held with qwerty off, so only Z's rise of more than 0.3 is
        // measured.
        float y = play.Position.y;
        play.Do("hold Z", "wait 0.3", "release Z");
        Assert.True(play.Position.y > y + 0.3f);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        Play play = new Play();
        Assert.True(play.host.Execute("wait 0.1"));
        Assert.False(play.host.Execute("quit"));
    }

    [Fact]
    public void TutorialLeadsThroughItsGoalsToTheEndRing()
    {
        Play play = new Play().Do("wait 0.5");
        TutoController tuto = play.scene.tuto;
        Transform goal = GameObject.Find("Tuto/Goal").transform;
        // The goal marker starts at playerGoalPos[0] and is at index 3 after the goal steps, when
        // the generator and end ring show and the input hint shows the mouse sprite.
        Assert.Equal(tuto.playerGoalPos[0], goal.position);
        Assert.False(tuto.waveGenerator.activeSelf);
        play.Do(Play.TutoGoals);
        Assert.Equal(tuto.playerGoalPos[3], goal.position);
        Assert.True(tuto.waveGenerator.activeSelf && tuto.endWave.activeSelf);
        Assert.Equal(tuto.mouse, tuto.inputTuto.sprite);
        play.Do(Play.ToTutoEnd).Do("wait 1");
        Assert.Contains("gameMusic", Play.Sounds);
        Assert.Equal(0, tuto.disclaimer.color.a, 1);
        play.Do(Play.ToLevel1);
        Assert.True(tuto.titleGenerator.activeSelf);
    }

    [Fact]
    public void NestJigglesAndHatchesAFlyAfterItsClicks()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do("click 21 -3.5");
        Animator ball = play.scene.nest.transform.FindChild("Ball").GetComponent<Animator>();
        Assert.True(play.WaitFor(() => ball.speed == 2f));
        play.Do("click 21 -3.5", "click 21 -3.5");
        Assert.Null(play.Fly);
        // The two extra clicks hatch no fly at once; it appears within 2.6 s, and nestOpen sounds
        // before the third click's nestClick3.
        play.Do("wait 2.6");
        Assert.NotNull(play.Fly);
        Assert.Equal(new[] { "nestClick1", "nestClick2", "nestOpen", "nestClick3" }, Play.Sounds.Where(s => s.StartsWith("nest")));
        Assert.Contains("flyBorns", Play.Events);
        Assert.True(play.Fly.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void FlyChasesThePlayerAndSpeedsUpWhenClicked()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do(Play.ToLevel1End).Do(Play.Hatch);
        Assert.True(play.WaitFor(() => Vector2.Distance(play.Fly.transform.position, play.Position) < 1.2f));
        Vector2 fly = play.Fly.transform.position;
        play.Do("click " + fly.x + " " + fly.y);
        Assert.Contains("flyClick", Play.Sounds);

        // Left behind on the last level, it wanders at half its doubled speed: 1 a second.
        play = new Play(scene => scene.flyPrefab.GetComponent<MoucheController>().maxDistance = 6).Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do(Play.ToLevel1End).Do(Play.Hatch)
            .Do("wait 8", "hold Z", "hold D", "wait 1.5", "release Z", "wait 1", "release D", "wait 1.5");
        fly = play.Fly.transform.position;
        play.Do("wait 0.016");
        // The expected distance is 1/60 rather than 0.016, so this wait moves the fly for one 1/60
        // s frame at 1 unit a second, checked to four decimals.
        Assert.Equal(1f / 60, Vector2.Distance(fly, play.Fly.transform.position), 4);
    }

    [Fact]
    public void SavedFlyStartsTheGoldGeneratorAndTheBonus()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do(Play.ToLevel1End).Do(Play.Hatch).Do("wait 8").Do(Play.ToCredits);
        // Reaching the credits records gameEndedFrom0To6. Saving the fly then records flySaved,
        // starts the bonus and flyBlossom, and a Gold ring follows.
        Assert.Contains("gameEndedFrom0To6", Play.Events);
        Assert.True(play.WaitFor(() => Play.Events.Contains("flySaved")));
        Assert.True(play.scene.credits.HasBonus());
        Assert.True(play.scene.credits.GetBonus.activeSelf);
        Assert.Contains("flyBlossom", Play.Sounds);
        Assert.True(play.WaitFor(() => Play.Rings(WaveType.Gold).Any()));
    }

    [Fact]
    public void RiddenGoldRingShrinksAndPlaysTheGoldSoundOnce()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1).Do(Play.ToLevel1End).Do(Play.Hatch).Do("wait 8").Do(Play.ToCredits);
        Assert.True(play.WaitFor(() => play.Ring == "Wave(Clone)"));
        play.Do("wait 8");
        // Eight seconds on the gold ring shrink it to radius 0.8 at one decimal, and
        // playerReachesGold plays only once in that time.
        Assert.Equal(0.8f, play.Player.GetCurrentWave().GetComponent<WaveController>().currentRadius, 1);
        Assert.Single(Play.Sounds, s => s == "playerReachesGold");
    }

    [Fact]
    public void CameraResizesToTheScreen()
    {
        try
        {
            // Screen.height is static and shared by every test, so finally restores 1080 in any
            // case. The expected values fit 1440 / 200 = 7.2 and 1440 / 1080 = 4/3.
            Screen.height = 1440;
            new Play().Do("wait 0.1");
            Assert.Equal(7.2f, Camera.main.orthographicSize, 3);
            Assert.Equal(4f / 3f, GameObject.Find("Main Camera/Background").transform.localScale.y, 3);
        }
        finally
        {
            Screen.height = 1080;
        }
    }

    [Fact]
    public void CursorFollowsThePointerAndAnimatesClicks()
    {
        Play play = new Play().Do("point 2 1", "wait 0.1");
        // The cursor object follows the pointer. The cursor texture shows cursor1 on the click,
        // cursor2 after 0.06 s, and cursor0 again by 0.16 s.
        Assert.Equal(new Vector2(2, 1).ToString(), ((Vector2)play.scene.cursor.transform.position).ToString());
        Assert.Equal("cursor0", Cursor.texture.name);
        play.Do("click 2 1");
        Assert.Equal("cursor1", Cursor.texture.name);
        play.Do("wait 0.06");
        Assert.Equal("cursor2", Cursor.texture.name);
        play.Do("wait 0.1");
        Assert.Equal("cursor0", Cursor.texture.name);

        new Play(scene => scene.gameManager.hideCursor = true).Do("point 2 1", "wait 0.1");
        Assert.Null(Cursor.texture);
    }

    [Fact]
    public void LevelColouredSpriteTakesTheBackgroundColour()
    {
        Play play = new Play().Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do("hold Z", "hold D");
        Assert.True(play.WaitFor(() => GameManager.Instance.GetCurrentLevelNum() == 1));
        play.Do("wait 0.3");
        // 0.3 s after entering level 1, the background has not yet reached the level's colour, and
        // the Frame sprite's blue channel follows the background's within 0.01.
        Assert.NotEqual(GameManager.Background.color, GameManager.Instance.levels[1].levelColor);
        Assert.Equal(GameManager.Background.color.b, GameObject.Find("Frame").GetComponent<SpriteRenderer>().color.b, 0.01);
    }

    [Fact]
    public void AnalyticsSendsEachEvent()
    {
        AnalyticsManager.OnLevelEnded(3, 12.5f);
        Assert.Equal("levelEnded", UnityEngine.Analytics.Analytics.events.Last().Key);
        Assert.Equal("level 3", UnityEngine.Analytics.Analytics.events.Last().Value["level"]);
        Assert.Equal(12.5f, UnityEngine.Analytics.Analytics.events.Last().Value["time"]);
        AnalyticsManager.OnFlyBorns();
        AnalyticsManager.OnFlyDies();
        AnalyticsManager.OnFlySaved();
        AnalyticsManager.OnSubscribed();
        AnalyticsManager.OnGameEnded(1000);
        // Only the last five names are compared, since earlier entries can remain in the list; the
        // value 1000 lands in the 15-to-18 bucket.
        Assert.Equal(new[] { "flyBorns", "flyDies", "flySaved", "playerSubscribed", "gameEndedFrom15To18" }, Play.Events.Skip(Play.Events.Count - 5));
    }

    [Fact]
    public void SoundsPlayBirthTonesLifeLoopsAndMusic()
    {
        Play play = new Play(scene => scene.tuto.waveGenerator.GetComponent<WaveGenerator>().waveSpeed = WaveSpeed.Quick).Do(Play.TutoGoals).Do(Play.ToTutoEnd);
        // A Quick generator's ring plays waveBirthVeryHigh, where the unchanged generator gave
        // waveBirthMedium. The whole list is compared, so it must hold only this run's sounds.
        Assert.Equal(new[] { "waveBirthVeryHigh", "gameMusic" }, Play.Sounds);
        Assert.True(play.scene.soundManager.musicSource.isPlaying && play.scene.soundManager.musicSource.loop);
        play.Do(Play.ToLevel1).Do(Play.ToLevel1End).Do(Play.Hatch).Do("wait 8").Do(Play.ToCredits);
        GameObject fly = play.Fly;
        Assert.True(fly.GetComponent<AudioSource>().isPlaying && fly.GetComponent<AudioSource>().loop);
        Assert.True(play.WaitFor(() => fly == null));
        // The destroyed fly is still reachable through its variable, so its AudioSource shows the
        // loop has stopped.
        Assert.False(fly.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void HelperScalesAndHashes()
    {
        GameObject parent = new GameObject("parent");
        GameObject child = new GameObject("child");
        child.transform.parent = parent.transform;
        parent.transform.localScale = new Vector3(2, 3, 1);
        child.transform.localScale = new Vector3(0.5f, 2, 4);
        // Scale multiplies each axis up the parent chain: (2 x 0.5, 3 x 2, 1 x 4) = (1, 6, 4).
        Assert.Equal(new Vector3(1, 6, 4).ToString(), child.transform.Scale().ToString());
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Helper.Md5Sum("abc"));
    }
}

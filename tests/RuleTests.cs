/*
 * Checks single rules of the game, each on its own Play or through static calls. Results are read
 * from return values, player state or the last recorded event and sound. Later tests chain the
 * scripted stages to reach the level end, the nest or a death.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void GameEndedBucketsKeepTheirBounds()
    {
        // 360 s is the top of the first bucket and 361 s starts the next. A negative time of -5 s
        // still falls into the first bucket, and 1801 s is the first value past the last bounded
        // bucket.
        foreach (var (seconds, bucket) in new[] { (-5f, "gameEndedFrom0To6"), (360f, "gameEndedFrom0To6"), (361f, "gameEndedFrom6To9"), (1800f, "gameEndedFrom25To30"), (1801f, "gameEndedFrom30") })
        {
            AnalyticsManager.OnGameEnded(seconds);
            // Last() reads the newest event, so each pass checks only the event its own call
            // added.
            Assert.Equal(bucket, Play.Events.Last());
        }
    }

    [Fact]
    public void LookupsFallBackOnUnknownValues()
    {
        GameManager manager = new Play().scene.gameManager;
        // The casts to 0 and 9 lie outside the named members, so each lookup returns its fallback
        // value.
        Assert.Equal(1.5f, GameManager.GetSpeedValue((WaveSpeed)0));
        Assert.Equal(0.1f, GameManager.GetThicknessValue((WaveSpeed)9));
        Assert.Equal(11f, GameManager.GetRangeValue((WaveRange)9));
        Assert.Equal(manager.classicColor, manager.GetWaveColor((WaveType)9));
        Assert.Equal(Color.yellow, manager.GetWaveColor(WaveType.Gold));
    }

    [Fact]
    public void RingTouchesInTheInnerBandOfItsEdgeOnly()
    {
        WaveController ring = new Play().scene.tuto.waveStart.GetComponent<WaveController>();
        // Touching depends only on x and y, since z = 5 still counts. Along x, -3 and -3.15 touch
        // while -3.25 and -2.95 do not.
        Assert.True(ring.IsTouchingWave(new Vector3(-3, 0, 5)));
        Assert.True(ring.IsTouchingWave(new Vector3(-3.15f, 0, 0)));
        Assert.False(ring.IsTouchingWave(new Vector3(-3.25f, 0, 0)));
        Assert.False(ring.IsTouchingWave(new Vector3(-2.95f, 0, 0)));
    }

    [Fact]
    public void NestClickSoundsStopAtTheLastClip()
    {
        new Play(scene => scene.nest.nestHitNum = 5).Do(Play.TutoGoals).Do(Play.ToTutoEnd).Do(Play.ToLevel1)
            .Do(Enumerable.Repeat("click 21 -3.5", 5).ToArray());
        // After the third click the clip index stops growing, so clicks four and five repeat
        // nestClick3.
        Assert.Equal(new[] { "nestClick1", "nestClick2", "nestClick3", "nestClick3", "nestClick3" }, Play.Sounds.Where(s => s.StartsWith("nestClick")));
    }

    [Fact]
    public void PlayerLosesOnceUntilItHasRespawned()
    {
        Play play = new Play().Do("wait 0.1", "press R", "wait 0.45");
        // OnLose is called directly after the scripted start. The climb that follows must still
        // end with the player alive and above y = 1.6.
        play.Player.OnLose();
        play.Do("wait 0.1", "hold Z", "wait 1", "release Z");
        Assert.False(play.Player.IsDyingOrRespawning());
        Assert.True(play.Position.y > 1.6f);
    }

    [Fact]
    public void LeavingTheLevelBoxLoses()
    {
        Play play = new Play().Do(Play.TutoGoals).Do("click -5 0", "wait 1.4", "hold Z");
        // Z stays held, so the player keeps moving until it dies, within WaitFor's frame limit.
        Assert.True(play.WaitFor(() => play.Player.IsDyingOrRespawning()));
        Assert.True(play.Position.y > 5.4f);
        play.Do("release Z", "wait 0.6");
        Assert.Equal("Wave Start", play.Ring);
    }

    [Fact]
    public void MusicStaysOffWhenMusicIsOff()
    {
        Play play = new Play(scene => scene.gameManager.musicOn = false).Do(Play.TutoGoals).Do(Play.ToTutoEnd);
        Assert.True(play.scene.tuto.IsLevelEnded());
        Assert.DoesNotContain("gameMusic", Play.Sounds);
        // Music is checked both ways: no gameMusic clip was recorded, and the music source is not
        // playing.
        Assert.False(play.scene.soundManager.musicSource.isPlaying);
    }
}

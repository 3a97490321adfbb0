/*
 * Each job is played out on a freshly built scene. Play.Launch seeds Unity's random with 7, sets
 * up the player-prefs file for a returning or new player, and runs one frame. Play.Start then pins
 * the first ramp's target to 0.5 and presses play. Each test drives the car with Run, Until and
 * ToRamp while setting Engine.ScreenHeld. It then reads back the scene's objects, the dial string
 * from Play.Dial, and the engine log drained by Engine.TakeLog. Engine.ScreenHeld, Time.timeScale
 * and playerprefs.txt are shared across all tests, so the tests run one at a time.
 */
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;
using State = Game.GameManager.State;

/// <summary>One test for each job of ../shared/jobs.md.</summary>
public class JobTests
{
    /// <summary>
    /// Background pieces sorted by x, each name cut by its last seven characters (the length of
    /// Unity's "(Clone)" suffix) and joined to its x, e.g. "City0 City1000".
    /// </summary>
    static string Scenery(Scene s) => string.Join(" ", s.backgrounds.GetComponentsInChildren<PooledObject>()
        .OrderBy(p => p.transform.position.x).Select(p => p.name[..^7] + p.transform.position.x));

    /// <summary>
    /// A crash or any other stop leaves the manager in Stopped.
    /// </summary>
    static bool Over(Scene s) => s.manager.GameState == State.Stopped;

    [Fact]
    public void Launch_LaysRoadForReturningOrNewPlayer()
    {
        var s = Play.Launch(true);
        // Before play the game is Ready with four ramps laid ahead and the camera writing depth.
        Assert.Equal((State.Ready, 4, DepthTextureMode.Depth), (s.manager.GameState, s.roads.activeJumps.Count, s.camera.depthTextureMode));
        Assert.Null(Object.FindObjectOfType<UiFTUEController>());
        // The score, the how-to-play button and the speedometer, at zero scale, all stay hidden
        // until play.
        Assert.Equal((false, false, Vector3.zero), (s.score.gameObject.activeSelf, s.howToPlayButton.activeSelf, s.speedometer.transform.localScale));
        // Launching again with no saved prefs builds the tutorial road instead.
        s = Play.Launch(false);
        Assert.NotNull(Object.FindObjectOfType<UiFTUEController>());
        Assert.Equal(-1000, s.roads.activeJumps.Single().transform.position.x);
        Assert.Equal(15 + 1, s.roads.GetComponentsInChildren<Road>().Count(r => r.name[0] == 'T')); // +1: the car touches the first
    }

    [Fact]
    public void Play_ResetsScoreAndPaintsStartBands()
    {
        var s = Play.Start();
        Assert.Equal(("0", "@1", true, Vector3.one), (s.score.text, s.multiplier.text, s.score.gameObject.activeSelf, s.speedometer.transform.localScale));
        // The dial has 21 segments, 0 to 20. With the target at segment 10, perfect covers 9-11,
        // super-sweet covers 8 and 12, and sweet covers 6-7 and 13-14.
        Assert.Equal("......ssSPPPSss......", Play.Dial(s)); // target 0.48: segment 10
        s.roads.activeJumps[0].speedoTarget = 1; // a ramp at the top of the dial
        s.controller.UpdateSweetSpots();
        // Bands centred on segment 20 are clipped at the top, leaving sweet 16-17, super-sweet 18
        // and perfect 19-20.
        Assert.Equal("................ssSPP", Play.Dial(s));
    }

    [Fact]
    public void Drive_HoldSpeedsUpReleaseSlowsDown()
    {
        var s = Play.Start();
        s.Run(1); // at rest: 0.5 x 30 a second
        // The car starts at x 1 after PressPlay, so one second at 15 a second puts it at 16, with
        // the marker on segment 0.
        Assert.Equal((16f, 0), (s.X(), Play.Seg(s)));
        Engine.ScreenHeld = true;
        // This holds long enough to reach full speed before measuring.
        s.Run(1.7f);
        float x = s.X();
        s.Run(0.5f); // full speed: 1.5 x 30
        // Half a second at 45 a second adds 22.5, and full speed puts the marker on the top
        // segment, 20.
        Assert.Equal((x + 22.5f, 20), (s.X(), Play.Seg(s)));
        Engine.ScreenHeld = false;
        s.Run(0.3f);
        // Releasing lowers the speed gradually, so the marker lands part-way down the dial rather
        // than at 0.
        Assert.InRange(Play.Seg(s), 10, 18);
        // On flat road the model rests at height 0.5 with no tilt.
        Assert.Equal((0.5f, 0f), (s.car.carModel.transform.position.y, s.car.carModel.transform.rotation.eulerAngles.z));
    }

    [Fact]
    public void Score_GrowsAboveBandTimesMultiplier()
    {
        var s = Play.Start(false); // no ramp on the tutorial road
        // Gain is the score difference over the given seconds, read from the displayed text.
        int Gain(float seconds) { int before = int.Parse(s.score.text); s.Run(seconds); return int.Parse(s.score.text) - before; }
        Engine.ScreenHeld = true;
        s.Run(2);
        // Above the band the score turns orange-yellow and grows to height 80.
        Assert.Equal((new Color(1, 0.8f, 0), 80f), (s.score.color, s.score.rectTransform.sizeDelta.y));
        // The range of one point either side allows for frame rounding.
        Assert.InRange(Gain(1), 99, 101); // full speed: 100 a second
        s.controller.ModifyMultiplier(true);
        Assert.Equal("@2", s.multiplier.text);
        Assert.InRange(Gain(1), 199, 201);
        Engine.ScreenHeld = false;
        s.Run(1);
        // After slowing for a second the score stops growing, turns grey and shrinks back to
        // height 40.
        Assert.Equal((0, new Color(0.5f, 0.5f, 0.5f), 40f), (Gain(1), s.score.color, s.score.rectTransform.sizeDelta.y));
    }

    [Fact]
    public void Ramps_PerfectGoodOkAndNextRamp()
    {
        var s = Play.Start();
        var model = s.car.carModel;
        // ToRamp(0) holds the marker on the target segment until take-off, which grades as
        // perfect.
        s.ToRamp(0);
        s.Run(0.2f);
        // A perfect take-off shows a +200 bonus, raises the multiplier and halves the time scale
        // while airborne.
        Assert.Equal(("+200", "@2", 0.5f), (s.feedbackScore.text, s.multiplier.text, Time.timeScale));
        Assert.EndsWith("!", s.feedbackText.text);
        Assert.Contains("animation ui_animation_multiplier_up", Engine.TakeLog());
        // The trail's number follows the multiplier, here 2.
        Assert.Equal("Trail2(Clone)", model.GetComponentsInChildren<TrailRenderer>().Single().name);
        Assert.InRange(model.transform.rotation.eulerAngles.z, -345, -30); // front flip
        s.Until(() => !s.car.inJump);
        // After landing, the bonus is in the score, time runs normally, and a new ramp keeps four
        // ahead.
        Assert.Equal(("200", 1f, 4), (s.score.text, Time.timeScale, s.roads.activeJumps.Count));
        // Tier 2 bands around segment 14 (0.72 × 20 = 14.4, rounded): perfect 13-15, super-sweet
        // 11-12 and 16-17, sweet 10 and 18.
        Assert.Equal("..........sSSPPPSSs..", Play.Dial(s)); // next target 0.72, tier 2 bands

        // Two segments off lies in the tier 2 super-sweet band, which grades as good.
        s.ToRamp(2);
        s.Run(0.2f);
        // A good take-off shows praise without a bonus, keeps the multiplier and slows time to
        // 0.65.
        Assert.Equal((true, false, "@2", 0.65f), (s.feedbackText.text is "Good!" or "Nice!", s.feedbackScore.gameObject.activeSelf, s.multiplier.text, Time.timeScale));
        Assert.NotEqual(0, model.transform.rotation.eulerAngles.x); // barrel roll
        s.Until(() => !s.car.inJump);

        // The log is drained so that the next check sees only the third jump's entries.
        Engine.TakeLog();
        // Two graded take-offs have passed, so the dial is now at tier 1, whose sweet band is ±3.
        // Offset 3 therefore grades as Ok.
        s.ToRamp(3);
        s.Run(0.2f);
        // An Ok take-off hides the feedback, drops the multiplier to 1 and slows time to 0.85.
        Assert.Equal((false, "@1", 0.85f), (s.feedbackText.gameObject.activeSelf, s.multiplier.text, Time.timeScale));
        Assert.Contains("animation ui_animation_multiplier_down", Engine.TakeLog());
        // With the multiplier back at 1 no trail is attached.
        Assert.Empty(model.GetComponentsInChildren<TrailRenderer>());
    }

    [Fact]
    public void Crash_ExplodesSoundsVibratesAndStops()
    {
        var s = Play.Start();
        // Six segments above the target is outside every band, so the car crashes.
        s.ToRamp(6);
        s.Until(() => Over(s));
        s.Run(3);
        var log = Engine.TakeLog();
        Assert.Contains(log, l => l.StartsWith("sound sfx_explosion_") && l.EndsWith("(volume 1)"));
        Assert.Contains(log, l => l.StartsWith("sound sfx_crash") && l.EndsWith("(volume 0.5)"));
        Assert.Contains("vibrate Heavy", log);
        // The explosion throws the model more than 5 units ahead of the car.
        Assert.True(s.car.carModel.transform.position.x > s.X() + 5); // thrown
        // After the crash the displayed score matches the manager's, the how-to-play button shows
        // and the score text hides.
        Assert.Equal((s.score.text, true, false), (s.manager.Score.ToString(), s.howToPlayButton.activeSelf, s.score.gameObject.activeSelf));
        Assert.Equal((true, Vector3.zero), (s.manager.Score > 0, s.speedometer.transform.localScale));
    }

    [Fact]
    public void Continue_RespawnsBeforeLandingKeepingScore()
    {
        var s = Play.Start();
        s.controller.ModifyMultiplier(true);
        float landing = s.roads.activeJumps[0].jumpEndModel.position.x;
        // Six segments under the target also crashes.
        s.ToRamp(-6); // under
        s.Until(() => Over(s));
        string score = s.score.text;
        Assert.True(s.manager.PressContinue());
        // Continue places the car 30 units before the crashed ramp's landing, within three decimal
        // places.
        Assert.Equal(landing - 30, s.X(), 3);
        var roads = s.roads.GetComponentsInChildren<Road>().Select(r => Mathf.RoundToInt(landing - r.transform.position.x));
        // Road pieces are laid 10, 20, 30 and 40 units behind the landing point.
        Assert.Equal(4, roads.Intersect(new[] { 10, 20, 30, 40 }).Count()); // laid behind
        // Continuing keeps both the score and the multiplier.
        Assert.Equal((score, "@2"), (s.score.text, s.multiplier.text));
        s.Run(2);
        // The car then drives past the landing without crashing again, back at rest height.
        Assert.True(s.X() > landing && !Over(s));
        Assert.Equal(0.5f, s.car.carModel.transform.position.y, 3);
    }

    [Fact]
    public void NewGame_StartsEverythingOver()
    {
        var s = Play.Start();
        s.ToRamp(0);
        s.Until(() => !s.car.inJump);
        s.ToRamp(6);
        s.Until(() => Over(s));
        Assert.True(s.manager.PressPlay());
        // A new game resets the score and multiplier, puts the car back at x 1 and the first ramp
        // at 120.
        Assert.Equal(("0", "@1", 1f, 120f), (s.score.text, s.multiplier.text, s.X(), s.roads.activeJumps[0].transform.position.x));
        Assert.Equal("City0 City1000", Scenery(s));
        // The bands are centred on the new first ramp at tier 0's start widths, not the narrowed
        // tier left by the previous game.
        Assert.Matches(@"^\.+ssSPPPSss\.+$", Play.Dial(s)); // start bands, not tier 2's
    }

    [Fact]
    public void EndlessRoad_ChainsPatternedRunsToRamps()
    {
        // Launch alone gives four ramps, and the loop appends forty more.
        var s = Play.Launch(true);
        var jumps = s.roads.activeJumps;
        var prefabs = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            Engine.RunFrame(1 / 60f); // the next pattern is rolled each frame
            // BuildNextJump appends one ramp plus the road run leading to it.
            s.roads.BuildNextJump();
            float from = jumps[^2].jumpEndModel.position.x, to = jumps[^1].transform.position.x;
            // The 1-unit margins take in a piece starting exactly at the landing and leave out the
            // one at the ramp.
            var run = s.roads.GetComponentsInChildren<Road>().Where(r => r.transform.position.x > from - 1 && r.transform.position.x < to - 1).ToList();
            // Road pieces are 10 long, so the gap in tens equals the piece count.
            Assert.Equal((to - from) / 10, run.Count, 2);
            // Every piece of a run comes from one prefab.
            prefabs.Add(run.Select(r => r.name).Distinct().Single());
        }
        Assert.Equal(2, prefabs.Count); // lit and unlit
        // A ramp spans 25 plus 20 × its target, so a target of 0.5 gives 35.
        Assert.All(jumps, j => Assert.Equal(25 + 20 * j.speedoTarget, j.jumpEndModel.position.x - j.transform.position.x, 2));
        // This gives each run's length in pieces. The first run is measured from x 0, and each
        // later one from the previous landing.
        var runs = jumps.Select((j, i) => Mathf.RoundToInt((j.transform.position.x - (i == 0 ? 0 : jumps[i - 1].jumpEndModel.position.x)) / 10));
        // random runs (8-12); a fixed pattern (two or three short runs of 5-6, or a long one of 13-14) goes back to random
        string kinds = string.Concat(runs.Select(n => "?????ss?rrrrrLL"[n]));
        // Runs start random, each fixed pattern returns to random, and the last may be cut off
        // mid-pattern.
        Assert.Matches("^r+((ss|sss|L)r+)*(s{1,3}|L)?$", kinds);
        // With seed 7, every kind of pattern shows up within the 44 ramps.
        Assert.All(new[] { "rssr", "rsssr", "rLr" }, k => Assert.Contains(k, kinds));
    }

    [Fact]
    public void Backgrounds_NextLaidOnEnteringOne()
    {
        var s = Play.Start();
        s.speedometer.RigSpeedFTUE(true);
        Engine.ScreenHeld = true;
        // Just before x 500 the first three pieces are all laid.
        s.Until(() => s.X() > 497);
        Assert.Equal("City0 City1000 City2000", Scenery(s));
        s.Until(() => s.X() > 501);
        // Passing 500 adds the next piece 1000 beyond the last, here a desert at 3000.
        Assert.EndsWith("City2000 Desert3000", Scenery(s));
    }

    [Fact]
    public void Camera_BacksOffWithSpeedAndAir_AheadAfterOvershoot()
    {
        var s = Play.Start();
        s.ToRamp(6);
        var camera = s.camera.transform;
        // At take-off the camera sits 1-10 units ahead of the car and between 26 and 29 units
        // back.
        Assert.InRange(camera.position.x - s.X(), 1, 10);
        Assert.InRange(camera.position.z, -29, -26);
        s.Run(0.5f);
        // Half a second into the jump it has pulled further back.
        Assert.True(camera.position.z < -31);
        s.Until(() => Over(s));
        s.Run(3);
        // After the crash it settles 25 units ahead of the car.
        Assert.Equal(s.X() + 25, camera.position.x, 1);
    }

    [Fact]
    public void WorldShift_MovesAllBack5000_OnceIn20s()
    {
        var s = Play.Start();
        s.speedometer.RigSpeedFTUE(true);
        Engine.ScreenHeld = true;
        float car = 0, camera = 0, ramp = 0;
        // Each frame records the car, camera and first ramp before running. The loop stops on the
        // first frame where the car jumps back by more than 1000, so the recorded values come from
        // the frame before the shift.
        s.Until(() => s.X() < car - 1000, () => (car, camera, ramp) = (s.X(), s.camera.transform.position.x, s.roads.activeJumps[0].transform.position.x));
        // The car lands 5000 back, less at most one frame's travel.
        Assert.InRange(s.X() - car + 5000, 0, 1);
        Assert.InRange(s.camera.transform.position.x - camera + 5000, 0, 1);
        Assert.Equal(ramp - 5000, s.roads.activeJumps[0].transform.position.x, 2);
        Assert.EndsWith("Desert-1000 Desert0 Forest1000 Forest2000", Scenery(s));
        Assert.Equal(3, s.backgrounds.backGroundPositionCount); // next piece at 3000
        // After the jump ends, ResetAllPositions must leave the car on positive x.
        s.Run(1);
        s.Until(() => !s.car.inJump);
        s.controller.ResetAllPositions();
        s.Run(0.1f);
        Assert.True(s.X() > 0);
    }

    [Fact]
    public void Tutorial_StagesToRiggedRamp_SavedAndSkipped()
    {
        // Start(false) plays with no saved prefs, so the tutorial runs.
        var s = Play.Start(false);
        var tutorial = Object.FindObjectOfType<UiFTUEController>().transform;
        var text = tutorial.GetChild(0).GetComponent<UnityEngine.UI.Text>();
        Transform left = tutorial.GetChild(1), right = tutorial.GetChild(2);
        Assert.Equal(("Tap and hold to speed up!", false), (text.text, left.gameObject.activeSelf));
        s.roads.activeJumps[0].speedoTarget = 1; // the sweet band reaching the top segment
        s.controller.UpdateSweetSpots();
        Engine.ScreenHeld = true;
        s.Run(2);
        // At the top of the dial the second prompt appears and both arrows point at segment 20.
        Assert.Equal(("Go fast to score points!", true, s.dial[20].transform.position), (text.text, left.gameObject.activeSelf, right.position));
        Assert.Equal(right.position, left.position); // no segment above the band
        s.roads.activeJumps[0].speedoTarget = 0.5f;
        s.controller.UpdateSweetSpots();
        s.Run(5.5f); // at full speed, five seconds on
        Assert.Equal("Take off in the jump zone to jump!", text.text);
        // low and high are the first and last segments coloured sweet.
        int low = s.dial.FindIndex(d => d.color == Scene.Sweet), high = s.dial.FindLastIndex(d => d.color == Scene.Sweet);
        Assert.Equal((s.dial[low].transform.position, s.dial[high].transform.position), (left.position, right.position));
        float time = Time.time;
        s.Run(1); // frozen while holding above the jump zone
        // Time.time staying put shows the game is paused.
        Assert.Equal(time, Time.time);
        Assert.Contains(s.roads.GetComponentsInChildren<Road>(), r => r.transform.position.x > s.X() + 100); // extended
        Engine.ScreenHeld = false;
        s.Until(() => s.car.inJump); // the rigged ramp, at the rigged speed
        // The tutorial's ramp is taken at a speed inside the sweet band.
        Assert.InRange(Play.Seg(s), low, high);
        s.Run(0.1f);
        Assert.False(text.gameObject.activeSelf || left.gameObject.activeSelf);
        // Finishing the tutorial saves FTUE as Completed.
        Assert.Equal("FTUE\tCompleted", File.ReadAllText("playerprefs.txt").Trim());
        s.Until(() => s.X() > 501);
        Assert.EndsWith("Forest3000", Scenery(s)); // Desert skipped: forced on
        // Rebuilding reads the saved prefs, so no tutorial controller is made.
        Scene.Build();
        Engine.RunFrame(1 / 60f);
        Assert.Null(Object.FindObjectOfType<UiFTUEController>());
    }

    [Fact]
    public void HowToPlay_PanelOpensClosesAndGoesOnPlay()
    {
        var s = Play.Start();
        Engine.ScreenHeld = true;
        // Holding through every ramp ends the run with a crash.
        s.Until(() => Over(s));
        var button = s.howToPlayButton;
        Assert.True(button.activeSelf);
        // Opening the panel hides its button.
        s.controller.ShowPanelFTUE(true);
        Assert.False(button.activeSelf);
        // Starting from the panel removes the StartGame object and brings the button back.
        Object.FindObjectOfType<StartGame>().gameControllerStart();
        Assert.Equal((null, true), (Object.FindObjectOfType<StartGame>(), button.activeSelf));
        s.controller.ShowPanelFTUE(true);
        // PressPlay also removes the panel, but hides the button because play resumes.
        s.manager.PressPlay();
        Assert.Equal((null, false), (Object.FindObjectOfType<StartGame>(), button.activeSelf));
    }

    [Fact]
    public void Warning_PlaysOnNearingRamp()
    {
        var s = Play.Start();
        float ramp = s.roads.activeJumps[0].transform.position.x;
        bool warned = false;
        // TakeLog drains each frame's log, so the `|=` keeps a warning seen in any earlier frame.
        s.Until(() => warned |= Engine.TakeLog().Contains("animation Warning"));
        // The warning starts about 41 units before the ramp.
        Assert.InRange(s.X(), ramp - 41.5f, ramp - 40.5f);
        s.Until(() => s.car.inJump);
        // No second warning plays before take-off.
        Assert.DoesNotContain("animation Warning", Engine.TakeLog());
    }
}

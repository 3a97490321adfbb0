/*
 * The grading, tier and pooling rules are called directly rather than through play. The
 * speedometer is set to a segment with UpdateDial(segment / 20), graded with TestJumpSuccess, and
 * the multiplier text and drained log are compared to a table row by row. Each row builds on the
 * multiplier and tier the row before left.
 */
using System.Linq;
using Game;
using UnityEngine;
using Xunit;
using static Game.JumpSuccess;

/// <summary>The rules the jobs rest on, hit through the game's public methods.</summary>
public class RuleTests
{
    [Fact]
    public void Speedometer_GradesByBand_MultiplierWithinBounds()
    {
        var s = Play.Start(); // target segment 10: perfect 9-11, super-sweet 8-12, sweet 6-14
        // Perfect raises the multiplier, good keeps it, and Ok lowers it but never below 1. Under
        // and over leave it alone.
        foreach (var (segment, grade, multiplier, animation) in new (int, JumpSuccess, string, string)[]
        {
            (7, Ok, "@1", null), (10, perfect, "@2", "up"), (6, Ok, "@1", "down"), (9, perfect, "@2", "up"),
            (11, perfect, "@3", "up"), (8, good, "@3", null), (12, good, "@3", null), (13, Ok, "@2", "down"),
            (14, Ok, "@1", "down"), (5, under, "@1", null), (15, over, "@1", null)
        })
        {
            // This maps a segment to a dial value, e.g. 10 → 0.5.
            s.speedometer.UpdateDial(segment / 20f);
            Assert.Equal(grade, s.speedometer.TestJumpSuccess());
            Assert.Equal(multiplier, s.multiplier.text);
            // Each change logs exactly one up or down animation. A grade that leaves the
            // multiplier alone logs nothing.
            Assert.Equal(animation == null ? new string[0] : new[] { "animation ui_animation_multiplier_" + animation }, Engine.TakeLog());
        }
    }

    [Fact]
    public void GameController_NarrowsBandsByTier_CapsMultiplier()
    {
        var s = Play.Start();
        const string tier2 = "......sSSPPPSSs......", tier1 = ".......sSPPPSs.......", tier0 = "........sSPSs........";
        // tier 2 lasts two graded take-offs, tier 1 three, tier 0 stays; under (3) and over (17) use no life
        foreach (var (segment, dial, multiplier) in new[] { (10, tier2, "@2"), (3, tier2, "@2"), (17, tier2, "@2"), (10, tier1, "@3"),
            (10, tier1, "@4"), (10, tier1, "@5"), (10, tier0, "@5"), (10, tier0, "@5") })
        {
            s.speedometer.UpdateDial(segment / 20f);
            s.speedometer.TestJumpSuccess();
            // UpdateSweetSpots redraws the dial for the tier reached after each grade.
            s.controller.UpdateSweetSpots();
            Assert.Equal((dial, multiplier), (Play.Dial(s), s.multiplier.text));
        }
        // At the cap the trail is the fifth.
        Assert.Equal("Trail5(Clone)", s.car.carModel.GetComponentsInChildren<TrailRenderer>().Single().name);
    }

    [Fact]
    public void PoolManager_ReusesRoundRobin()
    {
        // Launching provides the scene's PoolManager.
        Play.Launch(true);
        var prefab = new GameObject("Piece", typeof(PooledObject));
        var parent = new GameObject("Pool").transform;
        var pool = PoolManager.poolManager;
        pool.CreatePool(prefab, 3, parent);
        pool.CreatePool(prefab, 5, parent); // ignored: the prefab has a pool
        Assert.Equal(3, parent.childCount);
        Assert.Empty(parent.GetComponentsInChildren<PooledObject>()); // made switched off
        for (int i = 1; i <= 4; i++)
            pool.ReuseObject(prefab, Vector3.right * i);
        // Four reuses of a three-slot pool go to slots 0, 1 and 2, then wrap to slot 0, giving x
        // values 4, 2, 3.
        Assert.Equal(new[] { 4f, 2f, 3f }, Enumerable.Range(0, 3).Select(i => parent.GetChild(i).position.x));
        // Reusing switches each piece back on.
        Assert.All(Enumerable.Range(0, 3), i => Assert.True(parent.GetChild(i).gameObject.activeSelf));
    }
}

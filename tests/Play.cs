using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does: a fresh, seeded scene and its first frame.</summary>
public static class Play
{
    public static Scene Launch(bool returningPlayer)
    {
        File.Delete("playerprefs.txt");
        if (returningPlayer)
            File.WriteAllText("playerprefs.txt", "FTUE\tCompleted");
        UnityEngine.Random.InitState(7);
        var scene = Scene.Build();
        Engine.RunFrame(1 / 60f);
        Engine.TakeLog();
        return scene;
    }

    public static Scene Start(bool returningPlayer = true)
    {
        var scene = Launch(returningPlayer);
        scene.roads.activeJumps[0].speedoTarget = 0.5f; // the first ramp's target: segment 10
        Assert.True(scene.manager.PressPlay());
        return scene;
    }

    public static float X(this Scene s) => s.car.transform.position.x;

    // Runs frames, each after an optional touch, until done
    public static void Until(this Scene s, Func<bool> done, Action touch = null)
    {
        for (int i = 0; i < 20000 && !done(); i++)
        {
            touch?.Invoke();
            Engine.RunFrame(1 / 60f);
        }
        Assert.True(done());
    }

    // Holds or releases to keep the marker `offset` segments off the next ramp's target until take-off
    public static void ToRamp(this Scene s, int offset)
    {
        int want = Mathf.RoundToInt(s.roads.activeJumps[0].speedoTarget * 20) + offset, last = 0;
        s.Until(() => s.car.inJump || s.manager.GameState != Game.GameManager.State.Started, () =>
        {
            int seg = Seg(s);
            Engine.ScreenHeld = seg < want || seg == want && (last < want || last == want && !Engine.ScreenHeld);
            last = seg;
        });
        Assert.Equal(want, last);
    }

    public static int Seg(Scene s) => s.dial.FindIndex(d => d.rectTransform.position == s.marker.position);

    // The dial as the start prints it: P perfect, S super-sweet, s sweet, . outside
    public static string Dial(Scene s) => string.Concat(s.dial.Select(d => d.color == Scene.Perfect ? 'P' : d.color == Scene.SuperSweet ? 'S' : d.color == Scene.Sweet ? 's' : '.'));
}

using System.IO;
using Game;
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
}

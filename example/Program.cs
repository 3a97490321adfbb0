// The start: plays the engine's part. It loads the scene, runs its frames and passes on the player's
// touches, read as commands from standard input; after each command it prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Game;
using UnityEngine;

public static class Program
{
    // The car keeps its speed to itself; the start reads it as the engine's inspector would.
    static readonly FieldInfo Speed = typeof(Car).GetField("speed", BindingFlags.Instance | BindingFlags.NonPublic);
    const string Commands = "commands: play | continue | hold SECONDS | release SECONDS | howto | close";

    public static void Main()
    {
        var scene = Scene.Build();
        Engine.RunFrame(1 / 60f);
        Console.WriteLine(Commands);
        Console.WriteLine(Screen(scene));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = words.FirstOrDefault();
            if ((command == "hold" || command == "release") && words.Length == 2
                && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                Engine.ScreenHeld = command == "hold";
                scene.Run(seconds);
            }
            else if (command == "play" || command == "continue")
            {
                if (!(command == "play" ? scene.manager.PressPlay() : scene.manager.PressContinue()))
                    Console.WriteLine(command + " does nothing now");
            }
            else if (command == "howto" && scene.howToPlayButton.activeSelf)
                scene.controller.ShowPanelFTUE(true);
            else if (command == "close" && UnityEngine.Object.FindObjectOfType<StartGame>() is StartGame start)
                start.gameControllerStart();
            else
            {
                Console.WriteLine(command == "howto" || command == "close" ? command + " does nothing now" : Commands);
                continue;
            }
            Console.WriteLine(Screen(scene));
        }
    }

    public static string Screen(Scene scene)
    {
        var screen = new StringBuilder();
        screen.AppendLine($"--- {Time.time:F2} s, {scene.manager.GameState}");
        var car = $"car x {scene.car.transform.position.x:F1}  speed {Speed.GetValue(scene.car):F2}";
        if (scene.car.inJump)
            car += $"  in the air, turned {scene.car.carModel.transform.rotation.eulerAngles}";
        foreach (var trail in scene.car.carModel.GetComponentsInChildren<TrailRenderer>())
            car += "  trail " + trail.name.Replace("(Clone)", "");
        screen.AppendLine($"{car}  camera x {scene.camera.transform.position.x:F1} z {scene.camera.transform.position.z:F1}");
        if (scene.speedometer.transform.localScale == Vector3.zero)
            screen.AppendLine("dial hidden");
        else
        {
            screen.AppendLine("dial " + new string(scene.dial.Select(d => d.color == Scene.Perfect ? 'P' : d.color == Scene.SuperSweet ? 'S' : d.color == Scene.Sweet ? 's' : '.').ToArray()));
            screen.AppendLine("     " + new string(scene.dial.Select(d => d.rectTransform.position == scene.marker.position ? '^' : ' ').ToArray()));
        }
        var tutorial = UnityEngine.Object.FindObjectOfType<UiFTUEController>();
        if (tutorial)
        {
            var brackets = tutorial.GetComponentsInChildren<RectTransform>().Where(t => t.name.EndsWith("Bracket") && t.name != "MiddleBracket").Select(t => t.position.x).ToList();
            if (brackets.Count > 0)
                screen.AppendLine("     " + new string(scene.dial.Select(d => brackets.Contains(d.rectTransform.position.x) ? '|' : ' ').ToArray()) + " (tutorial brackets)");
            foreach (var text in tutorial.GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                screen.AppendLine("tutorial: " + text.text);
        }
        screen.AppendLine(scene.score.gameObject.activeSelf ? $"score {scene.score.text}  {scene.multiplier.text}" : "score hidden");
        if (scene.roads.activeJumps.Count > 0)
            screen.AppendLine($"next ramp at x {scene.roads.activeJumps[0].transform.position.x:F0} (target {scene.roads.activeJumps[0].speedoTarget:F2})");
        var scenery = scene.backgrounds.GetComponentsInChildren<PooledObject>().OrderBy(p => p.transform.position.x).LastOrDefault();
        if (scenery)
            screen.AppendLine($"scenery laid to x {scenery.transform.position.x:F0} ({scenery.name.Replace("(Clone)", "")})");
        foreach (var text in new[] { scene.feedbackText, scene.feedbackScore }.Where(t => t.gameObject.activeSelf))
            screen.AppendLine("jump: " + text.text);
        if (scene.howToPlayButton.activeSelf)
            screen.AppendLine("[how-to-play button]");
        if (UnityEngine.Object.FindObjectOfType<StartGame>())
            screen.AppendLine("[how-to-play panel open]");
        var events = Engine.TakeLog();
        for (int i = 0; i < events.Count;)
        {
            int same = events.Skip(i).TakeWhile(e => e == events[i]).Count();
            screen.AppendLine(same > 1 ? $"> {events[i]} x{same}" : "> " + events[i]);
            i += same;
        }
        return screen.ToString().TrimEnd();
    }
}

// The short example that does the engine player's part: it registers the scene starts and runs the
// player loop in real time, starting with the boot scene "Load". Lines on its standard input do what a
// player's taps do:
//   call <Type>.<Method> [args]   calls the method on the active object of that type (a button's handler)
//   texts [<Type>]                prints the texts that the active objects (of that type) show
//   quit                          quits the game
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    private static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();

    /// <summary>The starts of the scenes: each makes the scene's root component as a view is made.</summary>
    public static void RegisterScenes()
    {
        EngineLoop.Scenes["Load"] = () => Views.MakeRoot<FirstLevelLoad>();
        EngineLoop.Scenes["Hungar"] = () => Views.MakeRoot<HungarController>();
        MissionData.Init();
        foreach (var map in new[] { "Tutorial" }.Concat(MissionData.Missions.Select(m => m.LevelName)))
        {
            string name = map;
            EngineLoop.Scenes[name] = () =>
            {
                var view = Resources.Load<GameObject>("Maps/" + name);
                if (view == null) Debug.Log("Scene " + name + ": not built yet");
                else UnityEngine.Object.Instantiate(view);
            };
        }
    }

    public static void Main(string[] args)
    {
        float seconds = float.PositiveInfinity;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
        RegisterScenes();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
        }) { IsBackground = true }.Start();
        EngineLoop.OnTick += (scaled, unscaled) =>
        {
            while (commands.TryDequeue(out var line)) Run(line.Trim());
        };
        EngineLoop.LoadScene("Load");
        EngineLoop.Run(seconds);
    }

    private static void Run(string line)
    {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        try
        {
            switch (parts[0])
            {
                case "call":
                    int dot = parts[1].LastIndexOf('.');
                    var type = Serializer.FindType(parts[1].Substring(0, dot));
                    var args = parts.Skip(2).ToArray();
                    var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                        .First(m => m.Name == parts[1].Substring(dot + 1) && m.GetParameters().Length == args.Length);
                    object target = method.IsStatic ? null : Resources.FindObjectsOfTypeAll(type).OrderByDescending(o => ((Component)o).gameObject.activeInHierarchy).First();
                    var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    Debug.Log("> " + line);
                    method.Invoke(target, values);
                    break;
                case "texts":
                    var owners = parts.Length > 1 ? Resources.FindObjectsOfTypeAll(Serializer.FindType(parts[1])).Cast<Component>() : Resources.FindObjectsOfTypeAll(typeof(Transform)).Cast<Component>().Where(t => t.transform.parent == null);
                    foreach (var owner in owners.Where(o => o.gameObject.activeInHierarchy))
                        foreach (var text in owner.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                            Debug.Log("  [" + text.name + "] " + text.text);
                    break;
                case "quit":
                    Application.Quit();
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Command failed: " + line + ": " + (e.InnerException ?? e).Message);
        }
    }
}

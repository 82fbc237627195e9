// The short example that does the engine player's part: it registers the scene starts and runs the
// player loop in real time, starting with the boot scene "Load". Lines on its standard input do what a
// player's taps do:
//   call [<Name>:]<Type>.<Method> [args]   calls the method on the active object of that type (a button's handler),
//                                 or on the one of that name; a pointer event's data is filled in
//   stick <x> <y>                 holds the move stick at that direction (x turns, y drives; 0 0 lets go)
//   texts [<Type>]                prints the texts that the active objects (of that type) show
//   quit                          quits the game
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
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
                    int dot = parts[1].LastIndexOf('.'), colon = parts[1].IndexOf(':');
                    string name = colon < 0 ? null : parts[1].Substring(0, colon);
                    var type = Serializer.FindType(parts[1].Substring(colon + 1, dot - colon - 1));
                    var args = parts.Skip(2).ToArray();
                    var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                        .First(m => m.Name == parts[1].Substring(dot + 1) && m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length
                            && m.GetParameters().All(p => p.ParameterType == typeof(PointerEventData) || p.ParameterType.IsEnum || typeof(IConvertible).IsAssignableFrom(p.ParameterType)));
                    object target = method.IsStatic ? null : Resources.FindObjectsOfTypeAll(type).Cast<Component>().Where(o => name == null || o.gameObject.name == name).OrderByDescending(o => o.gameObject.activeInHierarchy).First();
                    int next = 0;
                    var values = method.GetParameters().Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData(EventSystem.current)
                        : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[next++]) : Convert.ChangeType(args[next++], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    Debug.Log("> " + line);
                    method.Invoke(target, values);
                    break;
                case "stick":
                    var stick = Resources.FindObjectsOfTypeAll<PersMove>().First(m => m.gameObject.activeInHierarchy);
                    stick.Direction = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
                    Debug.Log("> " + line);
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

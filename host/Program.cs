// The host: does Unity's part. Boots the engine stand-in, builds the scene a load asks for, steps frames and plays an action script.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: dotnet run --project host -- <actions file> [save folder]");
            // A missing actions file ends the run with exit code 2, before the engine is touched.
            return 2;
        }
        // A second argument replaces the save folder; without it the constructor falls back to a
        // "save" folder beside the binaries.
        GameHost host = new GameHost(args.Length > 1 ? args[1] : null);
        host.Start();
        host.Play(File.ReadAllLines(args[0]));
        return 0;
    }
}

/// <summary>
/// One player's run of the game. Action script, one action a line ('#' starts a comment):
///   wait SECONDS            run frames for that much game time
///   click PATH              tap the object at that scene path (down, up, click), then one frame
///   drag PATH X Y [STEPS]   press on the object, drag to screen pixel (X, Y) in STEPS frames, release
///   drag PATH to PATH2 [STEPS]   the same, to the screen position of another object
///   key KEYCODE             press and release a key (e.g. Escape) over two frames
///   mouse X Y down|up       move the mouse to a screen pixel, with the button held or not, for one frame
///   tap PATH                mouse down on the screen place of a (world) object for one frame, then up for one frame
///   pinch PATH [STEPS]      two fingers 300 px apart on either side of the object close to 60 px in STEPS frames (20), then lift
///   look PATH               print whether the object is shown, where, its scale, colour and text
/// Paths are GameObject paths from a scene root, e.g. /Canvas/BtnReset or /Canvas/ConfirmPopUp(Clone)/Container/Yes.
/// </summary>
public class GameHost
{
    static readonly string Base = AppContext.BaseDirectory;

    public GameHost(string saveFolder = null)
    {
        Restart(saveFolder ?? Path.Combine(Base, "save"));
    }

    /// <summary>A fresh start of the game process: engine, game statics and the SDK back to their first state; saved data kept.</summary>
    public void Restart(string saveFolder = null)
    {
        Engine.Reset();
        ResetStatics();
        // With no folder given, the current persistentDataPath is kept, so a later Restart() reads
        // the same saved data.
        if (saveFolder != null) Application.persistentDataPath = saveFolder;
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.streamingAssetsPath = Path.Combine(Base, "Assets", "StreamingAssets");
        Resources.root = Path.Combine(Base, "Assets", "Resources");
        Engine.SceneBuilder = Scenes.Build;
    }

    static System.Collections.Generic.Dictionary<FieldInfo, object> s_Initial;

    /// <summary>Static fields of the game, the SDK and the tweens back to the values they had when the process began.</summary>
    static void ResetStatics()
    {
        const BindingFlags F = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // The first call only records values; it runs from the constructor before any scene loads,
        // so what it records is the process's first state.
        if (s_Initial == null)
        {
            s_Initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
            foreach (Assembly a in new[] { typeof(GamePageManager).Assembly, typeof(PluginManager).Assembly, typeof(DG.Tweening.DOTween).Assembly })
                foreach (Type t in a.GetTypes())
                    if (!t.IsGenericTypeDefinition)
                        foreach (FieldInfo f in t.GetFields(F))
                            if (!f.IsLiteral) s_Initial[f] = f.GetValue(null) is Array arr ? arr.Clone() : f.GetValue(null);
            return;
        }
        foreach (var pair in s_Initial)
        {
            FieldInfo f = pair.Key;
            object now = f.GetValue(null);
            if (pair.Value is Array arr)
            {
                // A readonly array cannot be replaced, so the recorded contents are copied back
                // into the live instance.
                if (f.IsInitOnly) Array.Copy(arr, (Array)now, arr.Length);
                else f.SetValue(null, arr.Clone());
            }
            else if (pair.Value is IList || pair.Value is IDictionary)
            {
                // The record holds the live list or dictionary itself, not a copy, so collections
                // always come back empty rather than with their first contents. Readonly ones are
                // cleared; others get a new instance, which needs a parameterless constructor.
                if (f.IsInitOnly) { (now as IList)?.Clear(); (now as IDictionary)?.Clear(); }
                else f.SetValue(null, Activator.CreateInstance(pair.Value.GetType()));
            }
            else if (!f.IsInitOnly) f.SetValue(null, pair.Value);
        }
    }

    /// <summary>Starts the game at the Launch page, as the player opens it.</summary>
    public void Start()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Launch");
        // One frame runs so the Launch scene is in place before the first action.
        Engine.Step();
    }

    public void Play(string[] lines)
    {
        foreach (string raw in lines)
        {
            // Everything after the first '#' is dropped, so no path or value can contain '#'.
            string line = raw.Split('#')[0].Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            // Arguments are split on spaces and tabs, so a path with a space cannot be given.
            Do(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public void Do(string[] a)
    {
        switch (a[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same on any machine locale.
                Engine.Run(float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "click":
                EventSystem.Click(Find(a[1]));
                Engine.Step();
                break;
            case "drag":
                GameObject go = Find(a[1]);
                // "to" takes the other object's screen position at the moment this action runs.
                Vector2 to = a[2] == "to" ? EventSystem.ScreenPosition(Find(a[3])) : new Vector2(float.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(a[3], System.Globalization.CultureInfo.InvariantCulture));
                int steps = a.Length > 4 ? int.Parse(a[4]) : 20;
                EventSystem.Drag(go, to, steps);
                Engine.Step();
                break;
            case "key":
                // Parsing is case-sensitive, and an unknown key name throws.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1]);
                Input.SetKey(key, true);
                Engine.Step();
                Input.SetKey(key, false);
                Engine.Step();
                break;
            case "mouse":
                Input.SetMouse(new Vector3(float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture), 0), a[3] == "down");
                Engine.Step();
                break;
            case "tap":
                Vector2 at = EventSystem.ScreenPosition(Find(a[1]));
                Input.SetMouse(at, true);
                Engine.Step();
                Input.SetMouse(at, false);
                Engine.Step();
                break;
            case "pinch":
                Vector2 mid = EventSystem.ScreenPosition(Find(a[1]));
                int frames = a.Length > 2 ? int.Parse(a[2]) : 20;
                // This runs frames + 2 frames: Began at i = 0, Moved for 1..frames, and Ended at
                // frames + 1, at the last position. Each finger sits 150 - 120·i/frames px from
                // the middle; with 20 frames, i = 10 gives 90, so the fingers are 180 px apart.
                for (int i = 0; i <= frames + 1; i++)
                {
                    Vector2 d = new Vector2(150 - 120f * Math.Min(i, frames) / frames, 0);
                    TouchPhase phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : TouchPhase.Moved;
                    Input.SetTouches(new Touch { position = mid - d, phase = phase }, new Touch { position = mid + d, phase = phase });
                    Engine.Step();
                }
                // A frame with no touches follows, so the lift is seen as no fingers.
                Input.SetTouches();
                Engine.Step();
                break;
            case "look":
                Look(a[1]);
                break;
            default:
                // Play does not catch this, so the first unknown action ends the run.
                throw new Exception("unknown action " + a[0]);
        }
    }

    /// <summary>Prints what the player sees of an object: shown or not, its screen place and scale, its picture and text.</summary>
    static void Look(string path)
    {
        // GameObject.Find only finds active objects, so an inactive one is reported as not shown
        // instead of throwing.
        GameObject go = GameObject.Find(path);
        if (go == null) { Console.WriteLine("[look] " + path + ": not shown"); return; }
        var ui = go.GetComponent<UnityEngine.UI.Graphic>();
        string text = go.GetComponentInChildren<UnityEngine.UI.Text>()?.text;
        Console.WriteLine("[look] " + path + ": shown at " + EventSystem.ScreenPosition(go) + " scale " + go.transform.localScale
            + (ui != null ? " alpha " + ui.color.a.ToString("0.00") : "") + (go.GetComponent<SpriteRenderer>()?.sprite != null ? " sprite " + go.GetComponent<SpriteRenderer>().sprite.name : "") + (string.IsNullOrEmpty(text) ? "" : " text \"" + text + "\""));
    }

    public static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        // A wrong or hidden path stops the script here rather than acting on nothing.
        if (go == null) throw new Exception("no active object at " + path);
        return go;
    }
}

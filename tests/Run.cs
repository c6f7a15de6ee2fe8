using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One player's run through the host, with its own save folder and the engine's printed output.</summary>
public class Run : IDisposable
{
    public readonly GameHost host;
    /// <summary>
    /// m_Old is read at field setup, before the constructor's SetOut, so Dispose can put the
    /// original writer back.
    /// </summary>
    readonly StringWriter m_Out = new StringWriter();
    readonly TextWriter m_Old = Console.Out;
    /// <summary>
    /// A new folder name per run, so no run reads another run's saves.
    /// </summary>
    public readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Run(bool start = true)
    {
        // Redirected before the host is built, so anything printed while it is created is caught.
        Console.SetOut(m_Out);
        host = new GameHost(saveFolder);
        if (start) host.Start();
    }

    /// <summary>
    /// Everything printed since this run began. Saw and NotSaw search all of it, so NotSaw fails on
    /// text printed at any earlier point of the run.
    /// </summary>
    public string output { get { return m_Out.ToString(); } }

    public Run Do(params string[] lines)
    {
        host.Play(lines);
        return this;
    }

    /// <summary>Launch page to Home page, as the player opens the game.</summary>
    public Run ToHome()
    {
        // Eight seconds take the launch page through to the Home page.
        return Do("wait 8");
    }

    /// <summary>Camera, event system and the "Canvas" root (UI pixels, 0.01 world units each) that every scene has, for the tests
    /// that build a level's objects themselves. Screen (568, 384) is world (0, 0); 100 px a unit.</summary>
    public static Transform Bench()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.tag = "Canvas";
        canvas.AddComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
        // A scale of 0.01 makes 100 UI pixels one world unit.
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        return canvas.transform;
    }

    public void Saw(string text) { Assert.Contains(text, output); }
    public void NotSaw(string text) { Assert.DoesNotContain(text, output); }

    /// <summary>The game closed and opened again on the same save.</summary>
    public void Restart()
    {
        // The same saveFolder is reused, so saved state lives on across the restart.
        host.Restart();
        host.Start();
    }

    public void Dispose()
    {
        Console.SetOut(m_Old);
        // The console is restored first. A folder that cannot be deleted (IOException) is left
        // behind.
        try { Directory.Delete(saveFolder, true); } catch (IOException) { }
    }
}

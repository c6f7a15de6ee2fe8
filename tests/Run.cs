using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One player's run through the host, with its own save folder and the engine's printed output.</summary>
public class Run : IDisposable
{
    public readonly GameHost host;
    readonly StringWriter m_Out = new StringWriter();
    readonly TextWriter m_Old = Console.Out;
    public readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Run(bool start = true)
    {
        Console.SetOut(m_Out);
        host = new GameHost(saveFolder);
        if (start) host.Start();
    }

    public string output { get { return m_Out.ToString(); } }

    public Run Do(params string[] lines)
    {
        host.Play(lines);
        return this;
    }

    /// <summary>Launch page to Home page, as the player opens the game.</summary>
    public Run ToHome()
    {
        return Do("wait 8");
    }

    public void Saw(string text) { Assert.Contains(text, output); }
    public void NotSaw(string text) { Assert.DoesNotContain(text, output); }

    /// <summary>The game closed and opened again on the same save.</summary>
    public void Restart()
    {
        host.Restart();
        host.Start();
    }

    public void Dispose()
    {
        Console.SetOut(m_Old);
        try { Directory.Delete(saveFolder, true); } catch (IOException) { }
    }
}

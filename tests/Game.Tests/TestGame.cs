using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game as the player starts it: scene Main and its frames, once per test run (the engine
/// keeps one world per process, as a player's session does). Commands go through the example's
/// host, as the player's clicks and keys do.
/// </summary>
static class TestGame
{
    public static void Start()
    {
        if (GameManager.Instance == null)
        {
            SceneManager.LoadScene("Main");
            EngineLoop.Run(3f);
        }
    }

    /// <summary>Runs a host command (wait / call / set / show) and returns what it prints.</summary>
    public static string Do(string command) => Program.Execute(command);

    /// <summary>Presses the button as the example presses it: by its place among the active UIButtons.</summary>
    public static void Press(UIButton button) =>
        Do($"call UIButton[{Array.IndexOf(UnityEngine.Object.FindObjectsOfType<UIButton>(), button)}].OnPointerClick null");

    /// <summary>Presses the first active button of that name.</summary>
    public static void Press(string button) => Press(UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == button));

    /// <summary>
    /// Starts the game anew in a process of its own on the save folder, runs the commands there,
    /// and returns what it printed and what it wrote to standard error.
    /// </summary>
    public static (string output, string errors) StartApart(string commands, string dataPath)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["GAME_DATA_PATH"] = dataPath;
        var errors = new StringBuilder();
        using Process game = Process.Start(start);
        game.ErrorDataReceived += (sender, line) => errors.Append(line.Data);
        game.BeginErrorReadLine();
        game.StandardInput.Write(commands);
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return (output, errors.ToString());
    }
}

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
}

// What every test class shares: the program started on a fresh data folder, cleared afterwards, and the helpers several use.
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;

public abstract class HostTest : IDisposable
{
    /// <summary>
    /// A folder of its own for each test instance, so saves never carry over between tests.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "tactics-rpg-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter output = new StringWriter();
    protected readonly CommandRunner runner;

    protected HostTest()
    {
        runner = new CommandRunner(output);
        runner.Boot(data);
    }

    public void Dispose()
    {
        // The engine is reset before the folder it writes to is removed.
        Engine.Reset();
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
    }

    protected static BattleManager Battle => BattleManager.Instance;

    protected static bool PlayerControls => PlayerController.Instance.CanControl;

    protected static Unit UnitNamed(string identifier) => Battle.allUnits.Find(u => u.identifier == identifier);

    /// <summary>
    /// Needs a placed unit; CurrentTile is dereferenced without a check.
    /// </summary>
    protected static Vector2 Place(Unit unit) => unit.CurrentTile.Coordinates;

    protected string Screen(params string[] commands)
    {
        runner.Run(commands);
        runner.Execute("screen");
        return runner.LastScreen;
    }

    // What the commands print.
    protected string Run(params string[] commands)
    {
        // Only the text printed by these commands is returned, not what earlier ones printed.
        int from = output.GetStringBuilder().Length;
        runner.Run(commands);
        return output.ToString().Substring(from);
    }

    // What the host printed for one command (a click that did not respond says so).
    protected string Said(string command)
    {
        int from = output.ToString().Length;
        runner.Execute(command);
        return output.ToString().Substring(from);
    }

    // A new game to the map.
    protected void ToTheMap()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8" });
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Alpha;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts every test from an empty engine, its own PlayerPrefs file and the example's scenes, and
/// drives the game through the example's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly string[] Settings = { "GAME_PREFS_PATH", "GAME_DATA_PATH", "GAME_IS_EU", "GAME_IS_KR", "GAME_BUNDLE_VERSION" };

    private readonly string folder = Directory.CreateTempSubdirectory("game-test").FullName;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    protected readonly Shell shell = new Shell();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_PREFS_PATH", Path.Combine(folder, "prefs.json"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath(Path.Combine(SourceFolder(), "..", "Assets")));
        Start();
        Console.SetOut(output);
    }

    /// <summary>A new run of the program: the engine and the game's statics start afresh.</summary>
    private static void Start()
    {
        Host.Reset();
        // The pack, the GDPR screen and the level widgets keep statics for the whole process.
        Clear(typeof(DataContainer<Data.Root>), "data");
        Clear(typeof(GDPR), "applicationIsQuitting");
        LevelWidget.OnClickWidget = null;
        Scenes.Register();
    }

    /// <summary>Quits the program (saving PlayerPrefs, as Unity does) and starts it again.</summary>
    protected static void Restart()
    {
        Host.Quit();
        Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
        foreach (string name in Settings)
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        Directory.Delete(folder, true);
    }

    private static string SourceFolder([CallerFilePath] string path = "")
    {
        return Path.GetDirectoryName(path);
    }

    private static void Clear(Type type, string field)
    {
        FieldInfo f = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] lines)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string line in lines)
        {
            shell.Execute(line);
        }
        return output.ToString().Substring(start);
    }

    /// <summary>Loads the scene and runs the frames that its start takes.</summary>
    protected string Load(string scene, float seconds = 1.5f)
    {
        Host.LoadScene(scene);
        return Run("wait " + seconds);
    }

    /// <summary>Points the game's data folder at a copy, for tests that write level files.</summary>
    protected string UseDataCopy()
    {
        string copy = Path.Combine(folder, "data");
        foreach (string file in Directory.GetFiles(Application.dataPath, "*", SearchOption.AllDirectories).Where(f => !f.Contains("/src/")))
        {
            string target = Path.Combine(copy, Path.GetRelativePath(Application.dataPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", copy);
        return copy;
    }

    /// <summary>A later run: the first run's start has happened, so the level page opens.</summary>
    protected string LoadLaterRun()
    {
        Load("play");
        Restart();
        return Load("play");
    }

    /// <summary>Opens the play page on level <paramref name="number"/> (1-based) from the level page.</summary>
    protected string PlayLevel(int number)
    {
        LoadLaterRun();
        while (APPopupManager.CurrentPopup != null)
        {
            APPopupManager.CurrentPopup.Hide();
        }
        APPageManager.Change("PlayPage", DataContainer<Data.Root>.Data.pack.levels[number - 1]);
        return Run("wait 1.5");
    }

    protected static GameManager Game => Singleton<GameManager>.Instance;

    /// <summary>The live blocks of the given type, lowest first.</summary>
    protected static List<CBlock> Blocks(TileType type)
    {
        return Game.Blocks.Where(b => b.TT == type && !b.IsRemove).OrderBy(b => b.Height).ToList();
    }

    /// <summary>Aims with the joystick slider and shoots.</summary>
    protected string Shoot(float value = 0.5f)
    {
        return Run("tap JoystickHandler.OnPointerDown", "tap JoystickHandler.OnSliderChangeValue " + value.ToString(System.Globalization.CultureInfo.InvariantCulture),
            "tap JoystickHandler.OnPointerUp", "wait 1");
    }

    /// <summary>The first ball in flight hits the object.</summary>
    protected static void Hit(Component target)
    {
        Ball ball = Game.BallList.First(b => b.IsMove);
        Host.Collide(ball.gameObject, target.gameObject);
    }

    /// <summary>Ends the turn with the stop-all button and waits for the rows to move.</summary>
    protected string EndTurn()
    {
        return Run("tap PlayPage.OnClickStopAllBall", "wait 2.5");
    }
}

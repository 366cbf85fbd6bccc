using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test here and in TableTests resets the one static Engine and swaps shared state such as
/// Console.Out, which is why the assembly turns off parallel runs.
/// </summary>
public class StartTests
{
    // each test starts the game as the start does, on a fresh engine and an empty PlayerPrefs folder
    internal static void Boot()
    {
        Engine.Reset();
        Engine.DataPath = Directory.CreateTempSubdirectory("dalrovan").FullName;
        Scenes.Register();
        Engine.LoadLevel(0);
        // One frame after loading level 0, so the tests below see the start's scene as the player
        // first would.
        Engine.Frame();
    }

    [Fact]
    public void StartShowsTheLoadingScreenAndKeepsTheDataStore()
    {
        Boot();
        Assert.NotNull(Scenes.FindPath("LoadingScene/LoadingPanel/Circle"));
        GameObject store = GameObject.Find("Persistent Object");
        Assert.NotNull(store.GetComponent<MiscDataStore>());
        Assert.Contains("LoadingScene/LoadingPanel/Circle: sprite", Scenes.Look());
    }

    // the start's typed commands: a key name or a time it cannot read is told, and the commands after it are read
    [Fact]
    public void TheStartTellsAKeyOrTimeItCannotReadAndReadsOn()
    {
        string dir = Directory.CreateTempSubdirectory("dalrovan").FullName, file = Path.Combine(dir, "commands");
        File.WriteAllText(file, "key Enterr\nwait soon\nwait 1\nquit\n");
        Engine.Reset();
        Engine.DataPath = dir;
        // Console.Out is restored in the finally block so that later tests still write to the real
        // console, even if the entry point throws.
        TextWriter console = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            // The command file's path is the program's only argument, and 0 is the exit code that
            // quit must give.
            Assert.Equal(0, typeof(Scenes).Assembly.EntryPoint.Invoke(null, new object[] { new[] { file } }));
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Contains("no key Enterr", output.ToString());
        Assert.Contains("wait takes seconds: soon", output.ToString());
        // This can only pass if "wait 1" still ran after "wait soon" was refused.
        Assert.True(Time.time >= 1f);
    }
}

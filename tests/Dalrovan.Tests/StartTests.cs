using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // each test starts the game as the start does, on a fresh engine and an empty PlayerPrefs folder
    internal static void Boot()
    {
        Engine.Reset();
        Engine.DataPath = Directory.CreateTempSubdirectory("dalrovan").FullName;
        Scenes.Register();
        Engine.LoadLevel(0);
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
}

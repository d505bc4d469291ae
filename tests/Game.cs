using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in keeps one scene and one clock, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, with a PlayerPrefs file of the test's own, and reads the scene.
/// </summary>
static class Game
{
    public static void Start(string scene = "menu", params (string key, int value)[] prefs)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"));
        EngineHost.Reset();
        UnityEngine.Random.InitState(7);
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        Program.Start();
        if (scene != "menu")
        {
            SceneManager.LoadScene(scene);
            EngineHost.Frame();
            EngineHost.Frame();
        }
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    public static string Scene => SceneManager.GetActiveScene().name;
    public static GameObject Find(string path) => Program.Find(path);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();
    public static string Text(string path) => Get<TextMeshProUGUI>(path).text;
    public static int Pref(string key) => PlayerPrefs.GetInt(key, 0);

    public static int Enemies => SceneManager.GetActiveScene().GetRootGameObjects().Count(go => go.GetComponent<Enemy3D>() != null);

    /// <summary>
    /// Changes the enemy prefab and the enemies already spawned from it alike, as the first one
    /// spawns in Spawner.Start.
    /// </summary>
    public static void SetEnemies(Action<Enemy3D> set)
    {
        set(Get<Spawner>("Spawner").enemyPrefab.GetComponent<Enemy3D>());
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            if (root.GetComponent<Enemy3D>() != null) set(root.GetComponent<Enemy3D>());
    }

    /// <summary>
    /// Lets the wave come on for 1.6 s, then fires the given shots straight ahead.
    /// </summary>
    public static void WaitAndShoot(int shots)
    {
        Do("wait 1.6");
        for (int i = 0; i < shots; i++) Do("press <Mouse>/leftButton");
    }
}

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the Unity player's part. It registers the scenes, loads menu and runs frames of
/// 1/60 s while it reads typed commands, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Command(line);
        }
    }

    public static void Start()
    {
        Scenes.Register();
        EngineHost.SceneLoaded -= PrintScene;
        EngineHost.SceneLoaded += PrintScene;
        SceneManager.LoadScene("menu");
        Step();
    }

    static bool loaded;

    static void PrintScene(string name)
    {
        Console.WriteLine("== " + name);
        loaded = true;
    }

    /// <summary>
    /// One frame, and one more when it loaded a scene, so that the new scene has started.
    /// </summary>
    static void Step()
    {
        loaded = false;
        EngineHost.Frame();
        if (loaded) EngineHost.Frame();
    }

    /// <summary>
    /// click PATH, press BINDING, look DX DY, wait SECONDS or show. Click, press and look each run a
    /// step after them.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                Click(argument);
                Step();
                break;
            case "press":
                EngineHost.Press(argument);
                Step();
                break;
            case "look" when words.Length == 3:
                EngineHost.Look(new Vector2(Number(words[1]), Number(words[2])));
                Step();
                break;
            case "wait":
                EngineHost.Wait(Number(argument));
                break;
            case "show":
                Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                    ShowTexts(root.transform, root.name);
                break;
            default:
                Console.WriteLine("commands: click PATH, press BINDING, look DX DY, wait SECONDS, show, quit");
                break;
        }
    }

    static float Number(string text) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : 0f;

    /// <summary>
    /// The object at PATH: names from the scene root joined by '/'.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault(r => r.name == parts[0]);
        Transform found = root == null || parts.Length == 1 ? root?.transform : root.transform.Find(parts[1]);
        return found?.gameObject;
    }

    static void Click(string path)
    {
        Button button = Find(path)?.GetComponent<Button>();
        if (button == null)
            Console.WriteLine($"no button at {path}");
        else if (!button.gameObject.activeInHierarchy)
            Console.WriteLine($"{path} is not active");
        else if (!button.interactable)
            Console.WriteLine($"{path} is not interactable");
        else
            button.onClick.Invoke();
    }

    static void ShowTexts(Transform transform, string path)
    {
        if (!transform.gameObject.activeSelf) return;
        TextMeshProUGUI text = transform.GetComponent<TextMeshProUGUI>();
        if (text != null && text.enabled)
            Console.WriteLine($"{path}: {text.text.Replace("\n", "\n    ")}");
        for (int i = 0; i < transform.childCount; i++)
            ShowTexts(transform.GetChild(i), path + "/" + transform.GetChild(i).name);
    }
}

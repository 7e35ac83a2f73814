using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: loads the Driver as a scene would, runs a few frames holding W, then prints
/// what the last frame recorded and where the character stands.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "data", "persistent");
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "data", "StreamingAssets");

        GameObject go = new GameObject("Driver");
        go.SetActive(false);
        go.AddComponent<Driver>()._isIl2cpp = true;
        go.SetActive(true);

        PlayerLoop.keys.Add(KeyCode.W);
        for (int i = 0; i < 5; i++)
            PlayerLoop.Frame(0.1f);

        foreach (string line in PlayerLoop.record)
            Console.WriteLine(line);
        Transform character = Camera.main.transform.parent.GetComponentInChildren<MapChecker>().transform;
        Console.WriteLine("Character stands at " + character.position);
    }
}

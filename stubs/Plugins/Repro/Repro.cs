// Stand-in for the Repro SDK (app analytics): it logs what the app tracks through Debug.Log.
// The user id (GetUserID) is made once for the install and kept in a file next to the PlayerPrefs file
// (<prefs name>.repro.json), so it outlives PlayerPrefs.DeleteAll as the SDK's own store does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class Repro
{
    public static void Setup(string token)
    {
        Debug.Log("[Repro] Setup " + token);
    }

    public static string GetUserID()
    {
        var path = StorePath();
        if (File.Exists(path))
        {
            var stored = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            string id;
            if (stored != null && stored.TryGetValue("userId", out id) && !string.IsNullOrEmpty(id)) return id;
        }
        var made = Guid.NewGuid().ToString().ToUpperInvariant();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonSerializer.Serialize(new Dictionary<string, string> { { "userId", made } }));
        return made;
    }

    public static void Track(string name)
    {
        Debug.Log("[Repro] Track " + name);
    }

    public static void Track(string name, Dictionary<string, object> properties)
    {
        Debug.Log("[Repro] Track " + name + " " + JsonSerializer.Serialize(properties));
    }

    public static void EnablePushNotification()
    {
        Debug.Log("[Repro] EnablePushNotification");
    }

    static string StorePath()
    {
        var setting = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
        var prefs = Path.GetFullPath(string.IsNullOrEmpty(setting) ? "playerprefs.json" : setting);
        return Path.Combine(Path.GetDirectoryName(prefs), Path.GetFileNameWithoutExtension(prefs) + ".repro.json");
    }
}

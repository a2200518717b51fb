using System;
using System.IO;
using System.Text.Json.Nodes;

/// <summary>Changes the game's own save files (JSON in the save folder), for a later start on a chosen state.</summary>
public static class Saves
{
    private static string city;

    /// <summary>A later start on the saved city of a first start (past the comics and terms), changed first as given.</summary>
    public static TestGame Start(Action<string> change)
    {
        if (city == null)
            city = TestGame.InCity().Run("quit").Folder;
        string folder = Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(city))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // the player comes back at once: no offline time passes, not even the seconds the start takes
        GameLevels(folder, save => save["lastSeen"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
        change(folder);
        return new TestGame(folder).Run("wait 1");
    }

    public static void Edit(string folder, string file, Action<JsonNode> change)
    {
        string path = Path.Combine(folder, file);
        JsonNode save = JsonNode.Parse(File.ReadAllText(path));
        change(save);
        File.WriteAllText(path, save.ToJsonString());
    }

    /// <summary>The saved city: tutorial step, locations with their stars and businesses.</summary>
    public static void GameLevels(string folder, Action<JsonNode> change)
    {
        Edit(folder, "gameLevelsTemp", change);
    }

    public static void Balance(string folder, long balance, int gold)
    {
        Edit(folder, "playerConfigTemp", p =>
        {
            p["balance"] = balance;
            p["gold"] = gold;
        });
    }
}

using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Tapitalist;

/// <summary>
/// A later start from a save folder whose files a player who got that far would hold: past the tutorial, with the money,
/// stuff and treasures chosen (the market, home and treasure tests start there).
/// </summary>
public static class Saves
{
    /// <summary>
    /// Commands joined by newlines, run one per line through Lines.
    /// </summary>
    public const string Home = "tap UICanvas/menuButton\nwait 1\ntap GameLoader/Screens/MenuCanvas/homeButton\nwait 1";
    public const string Cells = "UICanvas/Stuff Scroll View/Viewport/Content/";

    /// <summary>The city, tutorial done, at level 13 (spending little levels nobody up), with the money given.</summary>
    public static TestGame Start(long balance, int gold, Action<string> files = null)
    {
        // A fresh folder per test, filled with a copy of the shared first start.
        string folder = Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(firstStart.Value))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        Edit(folder, "playerConfigTemp", p =>
        {
            p["balance"] = balance;
            p["gold"] = gold;
            // Saved levels count from zero, so 12 is level 13.
            p["currentPlayerLevel"] = 12;
        });
        Edit(folder, "gameLevelsTemp", g => g["tutorialStep"] = (int)TutorialManager.TutorialStep.Finished);
        files?.Invoke(folder);
        return new TestGame(folder).Run("wait 1");
    }

    /// <summary>A later start on the saved city of a first start, as it was (no time away), changed first as given.</summary>
    public static TestGame Start(Action<string> change)
    {
        string folder = Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(firstStart.Value))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // Last seen a minute ahead, so no time away counts and no welcome-back reward is offered.
        GameLevels(folder, save => save["lastSeen"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
        // Runs after the lastSeen edit, so a change may override it.
        change(folder);
        return new TestGame(folder).Run("wait 1");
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

    // The save folder of a first start past the comics and the terms, made once and copied for each test.
    private static readonly Lazy<string> firstStart = new Lazy<string>(() => TestGame.InCity().Run("quit").Folder);

    /// <summary>The stuff's saved status (Structures.PurchseStatus) and the cells it stands on ("I,J" each).</summary>
    public static void Stuff(string folder, int id, Structures.PurchseStatus status, params string[] cells)
    {
        Edit(folder, "stuffConfigTemp", s =>
        {
            // First throws when no stuff has this id.
            JsonNode stuff = s["stuffList"].AsArray().First(n => (int)n["structureId"] == id);
            stuff["purchased"] = (int)status;
            // Cells "2,3" and "4,5" save as coordI "2|4" and coordJ "3|5".
            stuff["coordI"] = string.Join("|", cells.Select(c => c.Split(',')[0]));
            stuff["coordJ"] = string.Join("|", cells.Select(c => c.Split(',')[1]));
        });
    }

    /// <summary>The treasure of a stuff: its saved timer and state, saved the given seconds ago.</summary>
    public static void Treasure(string folder, int id, double timer, global::Treasure.TreasureState state, double secondsAgo = 0)
    {
        Edit(folder, "treasuresTemp", t =>
        {
            JsonNode treasure = t["treasures"].AsArray().First(n => (int)n["stuffStructureId"] == id);
            treasure["timer"] = timer;
            treasure["state"] = (int)state;
            treasure["lastDateTime"] = DateTime.Now.AddSeconds(-secondsAgo).ToString();
        });
    }

    /// <summary>
    /// The file must already exist in the folder and hold JSON; it is rewritten whole.
    /// </summary>
    public static void Edit(string folder, string file, Action<JsonNode> change)
    {
        string path = Path.Combine(folder, file);
        JsonNode json = JsonNode.Parse(File.ReadAllText(path));
        change(json);
        File.WriteAllText(path, json.ToJsonString());
    }

    public static TestGame Lines(this TestGame game, string lines)
    {
        // Each line becomes one command.
        return game.Run(lines.Split('\n'));
    }
}

using System;
using System.IO;
using Host;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the host starts it, in a save folder of its own, driven by the player's typed commands.</summary>
public sealed class TestGame
{
    public readonly string Folder;
    public readonly StringWriter Output = new StringWriter();
    private readonly Commands commands;

    public TestGame(string folder = null)
    {
        // Without a folder each game gets a fresh temp folder, so it starts on empty saves.
        // Passing a folder reuses the saves already in it, which is how Restart continues a game.
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "tapitalist-test-" + Guid.NewGuid().ToString("N"));
        // Engine.Log is static and is set before the start so start-up output lands in Output too.
        // Games sharing it is why the assembly turns off parallel tests.
        Engine.Log = Output;
        Program.Start(Folder);
        commands = new Commands(Output);
    }

    /// <summary>A first start, past the intro comics and the terms: the city.</summary>
    public static TestGame InCity()
    {
        TestGame game = new TestGame();
        game.Run("wait 5", "tap IntroComics/mainButton", "wait 1", "tap GameLoader/ModalManager/TermsOfUseModal/agreeBtn", "wait 1");
        return game;
    }

    public TestGame Run(params string[] lines)
    {
        foreach (string line in lines)
            commands.Run(line);
        return this;
    }

    /// <summary>What `show PATH` prints.</summary>
    public string Show(string path = "")
    {
        StringWriter writer = new StringWriter();
        // A writer of its own, so the result holds only this listing and not everything logged so
        // far in Output.
        new Commands(writer).Show(path);
        return writer.ToString();
    }

    /// <summary>Quits (the game saves), lets the caller change the saved files in the folder, and starts again.</summary>
    public TestGame Restart(Action<string> changeSaves)
    {
        commands.Run("quit");
        // This runs between the quit and the new start, so it edits exactly the files the quit
        // wrote and the next start reads.
        changeSaves(Folder);
        return new TestGame(Folder).Run("wait 1");
    }

    /// <summary>Quits (the game saves) and starts again on the same save folder.</summary>
    public TestGame Restart()
    {
        commands.Run("quit");
        TestGame next = new TestGame(Folder);
        next.Run("wait 1");
        return next;
    }
}

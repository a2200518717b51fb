// The host: stands in for the Unity player. It sets the save folder, registers the scenes' builders, starts at the
// boot scene and runs frames, and takes the player's typed commands from standard input, one a line.
using System;
using System.IO;
using StandIn;

namespace Host
{
    public static class Program
    {
        /// <summary>The device's system language (--language NAME), set on each start; null keeps the stand-in's.</summary>
        public static UnityEngine.SystemLanguage? Language;

        public static int Main(string[] args)
        {
            string data = "save";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else if (args[i] == "--verbose")
                    Engine.Verbose = true;
                else if (args[i] == "--language" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out UnityEngine.SystemLanguage language))
                {
                    Language = language;
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data DIR] [--language NAME] [--verbose]");
                    return 2;
                }
            }
            Engine.Log = Console.Out;
            Start(data);
            Commands commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line))
                    return 0;
            }
            Engine.ApplicationQuit();
            return 0;
        }

        /// <summary>What the player does when the app is opened: a save folder, the boot scene, its first frames.</summary>
        public static void Start(string dataFolder)
        {
            Engine.Reset(typeof(Tapitalist.GameLoader).Assembly);
            Engine.DataPath = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(Engine.DataPath);
            if (Language.HasValue)
                UnityEngine.Application.systemLanguage = Language.Value;
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Boot);
            Engine.Run(1f);
        }
    }
}

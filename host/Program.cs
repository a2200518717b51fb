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
            int width = 1080, height = 1920;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else if (args[i] == "--screen" && i + 1 < args.Length && args[i + 1].Split('x') is string[] size && size.Length == 2
                    && int.TryParse(size[0], out width) && int.TryParse(size[1], out height))
                    i++;
                else if (args[i] == "--verbose")
                    Engine.Verbose = true;
                else if (args[i] == "--language" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out UnityEngine.SystemLanguage language))
                {
                    Language = language;
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data DIR] [--screen WIDTHxHEIGHT] [--language NAME] [--verbose]");
                    return 2;
                }
            }
            Engine.Log = Console.Out;
            Start(data, width, height);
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

        /// <summary>What the player does when the app is opened: a save folder, the device's screen, the boot scene, its first frames.</summary>
        public static void Start(string dataFolder, int screenWidth = 1080, int screenHeight = 1920)
        {
            Engine.Reset(typeof(Tapitalist.GameLoader).Assembly);
            UnityEngine.Screen.width = screenWidth;
            UnityEngine.Screen.height = screenHeight;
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

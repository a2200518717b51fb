// Stand-in for the AppsFlyer plugin's old static API, written from the game's callers (SceneLoader.cs): it records
// what it is asked on the host's log and keeps the calls for tests to read.
using System.Collections.Generic;
using StandIn;

public static class AppsFlyer
{
    /// <summary>The calls made, as "name(arguments)".</summary>
    public static readonly List<string> Calls = new List<string>();

    public static void setAppsFlyerKey(string key)
    {
        Call("setAppsFlyerKey(" + key + ")");
    }

    public static void setAppID(string appleAppId)
    {
        Call("setAppID(" + appleAppId + ")");
    }

    public static void init(string devKey, string callbackObject)
    {
        Call("init(" + devKey + ", " + callbackObject + ")");
    }

    private static void Call(string what)
    {
        Calls.Add(what);
        Engine.Record("appsflyer: " + what);
    }
}

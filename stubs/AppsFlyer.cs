// Stand-in for the AppsFlyer plugin's old static API, written from the game's callers (SceneLoader.cs): it records
// what it is asked on the host's log (Engine.Records).
using StandIn;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Engine.Record("appsflyer: setAppsFlyerKey(" + key + ")");
    }

    public static void setAppID(string appleAppId)
    {
        Engine.Record("appsflyer: setAppID(" + appleAppId + ")");
    }

    public static void init(string devKey, string callbackObject)
    {
        Engine.Record("appsflyer: init(" + devKey + ", " + callbackObject + ")");
    }
}

// Stand-in for the Amplitude analytics SDK (Amplitude.Instance), written from the game's callers (GameAnalytics.cs):
// it records what it is asked on the host's log (Engine.Records).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;

public class Amplitude
{
    private static Amplitude instance;

    public bool logging;

    public static Amplitude Instance
    {
        get { return instance ?? (instance = new Amplitude()); }
    }

    /// <summary>
    /// The API key is ignored here and init only logs a fixed line, whereas the real SDK sets up
    /// its client with that key.
    /// </summary>
    public void init(string apiKey)
    {
        Engine.Record("amplitude: init");
    }

    public void logEvent(string evt)
    {
        logEvent(evt, null);
    }

    public void logEvent(string evt, IDictionary<string, object> properties)
    {
        string entry = evt;
        if (properties != null && properties.Count > 0)
            entry += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
        Engine.Record("amplitude: event " + entry);
    }

    public void setUserProperty(string property, int value)
    {
        Engine.Record("amplitude: set " + property + "=" + value.ToString(CultureInfo.InvariantCulture));
    }

    public void setUserProperty(string property, string value)
    {
        Engine.Record("amplitude: set " + property + "=" + value);
    }

    public void addUserProperty(string property, int value)
    {
        Engine.Record("amplitude: add " + property + "+=" + value.ToString(CultureInfo.InvariantCulture));
    }
}

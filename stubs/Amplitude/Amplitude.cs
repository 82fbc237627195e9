// Stand-in for the Amplitude analytics SDK: logs each event and user property to the console.
using System.Collections.Generic;
using System.Linq;

public class Amplitude
{
    public static Amplitude Instance { get; } = new Amplitude();
    public void logEvent(string name) => UnityEngine.Debug.Log("Analytics event: " + name);
    public void logEvent(string name, Dictionary<string, object> props) =>
        UnityEngine.Debug.Log("Analytics event: " + name + " {" + string.Join(", ", props.Select(p => p.Key + "=" + p.Value)) + "}");
    public void setUserProperty(string name, object value) => UnityEngine.Debug.Log("Analytics property: " + name + "=" + value);
}

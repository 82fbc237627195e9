using System.Text.RegularExpressions;
using Dordevel;
using UnityEngine;

/// <summary>The rules that the boot's data rests on: typed and encrypted prefs, and the server command queue.</summary>
public class DataTests
{
    [Fact]
    public void SavePrefsRoundTripsTypedValuesHidesEncryptedOnesAndDeletesAll()
    {
        Launch.Fresh();
        SavePrefs.Init();
        SavePrefs.SetInt("Plain", 7);
        SavePrefs.Set("Triple", new ValueTriple<int, long, int>(3, 637000000000000001L, 5), true);
        SavePrefs.Set("Pairs", new List<ValuePair<int, int>> { new ValuePair<int, int>(1, 2) }, true);
        SavePrefs.Set("Secret", new PlayerParams { Name = "HiddenName", TankID = 3 }, true);

        Assert.Equal(7, SavePrefs.GetInt("Plain"));
        var triple = SavePrefs.Get("Triple", new ValueTriple<int, long, int>(), true);
        Assert.Equal((3, 637000000000000001L, 5), (triple.Key, triple.Value, triple.SecondValue));
        Assert.Equal(2, SavePrefs.Get("Pairs", new List<ValuePair<int, int>>(), true)[0].Value);
        Assert.Equal("HiddenName", SavePrefs.Get("Secret", new PlayerParams(), true).Name);
        Assert.Equal(0, SavePrefs.GetInt("Triple"));

        var file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.json"));
        Assert.DoesNotContain("Secret", file);
        Assert.DoesNotContain("HiddenName", file);
        Assert.Contains("Plain", file);

        SavePrefs.DeleteAll();
        Assert.False(SavePrefs.HasKey("Plain") || SavePrefs.HasKey("Secret", true));
        Assert.Equal("x", SavePrefs.GetString("Secret", "x", true));
    }

    [Fact]
    public void DataBaseManagerRunsCommandsInTurnAndAFailingOneHandsOnNulls()
    {
        Launch.Fresh();
        var order = new List<string>();
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select 1 as one;", (c, d) => order.Add("first " + c[0] + "=" + d[0][0])));
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from no_such_table;", (c, d) => order.Add("failed " + (c == null && d == null))));
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select 'a' as x union all select 'b';", (c, d) => order.Add("third " + d.Count)));

        Assert.True(EngineLoop.RunUntil(() => order.Count == 3, 20));
        Assert.Equal(new[] { "first one=1", "failed True", "third 2" }, order);
    }
}

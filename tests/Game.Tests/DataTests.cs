/*
 * Two test classes. DataTests checks SavePrefs (plain and encrypted keys and their file) and the
 * order in which DataBaseManager runs queued server commands. CatalogueTests boots to the hangar,
 * waits for both catalogue sheets to be parsed, and checks their saved versions. It also checks
 * the prices and bonuses shown, the copies kept for the next launch, parsing under a comma-decimal
 * culture, and that a newer saved catalogue is kept.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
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
        // Init runs after Fresh, before any read or write.
        SavePrefs.Init();
        SavePrefs.SetInt("Plain", 7);
        // The last argument stores the value encrypted. The long is far outside int range, so the
        // round trip must keep its full width.
        SavePrefs.Set("Triple", new ValueTriple<int, long, int>(3, 637000000000000001L, 5), true);
        SavePrefs.Set("Pairs", new List<ValuePair<int, int>> { new ValuePair<int, int>(1, 2) }, true);
        SavePrefs.Set("Secret", new PlayerParams { Name = "HiddenName", TankID = 3 }, true);

        Assert.Equal(7, SavePrefs.GetInt("Plain"));
        var triple = SavePrefs.Get("Triple", new ValueTriple<int, long, int>(), true);
        Assert.Equal((3, 637000000000000001L, 5), (triple.Key, triple.Value, triple.SecondValue));
        Assert.Equal(2, SavePrefs.Get("Pairs", new List<ValuePair<int, int>>(), true)[0].Value);
        Assert.Equal("HiddenName", SavePrefs.Get("Secret", new PlayerParams(), true).Name);
        // An encrypted key is not visible as a plain one, so reading it as a plain int gives the
        // default 0.
        Assert.Equal(0, SavePrefs.GetInt("Triple"));

        // Only the plain key may appear in prefs.json. Neither the encrypted key's name nor its
        // value may.
        var file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.json"));
        Assert.DoesNotContain("Secret", file);
        Assert.DoesNotContain("HiddenName", file);
        Assert.Contains("Plain", file);

        SavePrefs.DeleteAll();
        Assert.False(SavePrefs.HasKey("Plain") || SavePrefs.HasKey("Secret", true));
        // After DeleteAll, the encrypted read falls back to its given default "x".
        Assert.Equal("x", SavePrefs.GetString("Secret", "x", true));
    }

    [Fact]
    public void DataBaseManagerRunsCommandsInTurnAndAFailingOneHandsOnNulls()
    {
        Launch.Fresh();
        var order = new List<string>();
        // The callback gets the column names and then the rows. "first one=1" is column "one" of
        // row 0, with the value "1".
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select 1 as one;", (c, d) => order.Add("first " + c[0] + "=" + d[0][0])));
        // A failing query passes null for both, and the queue still goes on to the next command.
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from no_such_table;", (c, d) => order.Add("failed " + (c == null && d == null))));
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select 'a' as x union all select 'b';", (c, d) => order.Add("third " + d.Count)));

        Assert.True(EngineLoop.RunUntil(() => order.Count == 3, 20));
        // The callbacks must come in the order the commands were queued.
        Assert.Equal(new[] { "first one=1", "failed True", "third 2" }, order);
    }

    [Fact]
    public void ACommandGoesToTheServerOnlyOverTls()
    {
        Launch.Fresh();
        // Port 0 lets the system pick a free port. http_proxy is then pointed at it.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        try
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select 'secret' as x;"));
            var accept = proxy.AcceptTcpClientAsync();
            // The listener waits up to 10 seconds for the game's connection.
            Assert.True(accept.Wait(10000));
            using var client = accept.Result;
            // The first line the client sends must be a CONNECT tunnel to port 443. So the query
            // text does not reach the proxy in the clear.
            Assert.Equal("CONNECT game-server.example:443 HTTP/1.1", new StreamReader(client.GetStream()).ReadLine());
        }
        finally
        {
            // The listener is stopped even when an assert fails.
            proxy.Stop();
        }
    }
}

/// <summary>The tank and technology catalogues, kept current from their published sheets.</summary>
public class CatalogueTests
{
    /// <summary>Runs until both catalogue downloads have ended: each one's helper object goes when its sheet is parsed.</summary>
    static bool SheetsParsed() => EngineLoop.RunUntil(() => GameObject.Find("loadObject") == null, 15);

    [Fact]
    public void ANewDeviceTakesTheSheetsAndTheNextLaunchKeepsThem()
    {
        var player = Launch.NewPlayerId();
        Launch.Hangar(playerId: player);
        Assert.True(SheetsParsed());
        // After parsing, both catalogues save the sheet version "2".
        Assert.Equal("2", PlayerPrefs.GetString("TankParamsListVersion"));
        Assert.Equal("2", PlayerPrefs.GetString("TechnologiesListVersion"));
        // The sheet's rows of a tank that this catalogue lacks change no other tank.
        Assert.Equal(0, TankParamsList.GetTank(7).Price.Value);

        // The tank shop shows the sheet's price of tank_1 (the built-in one is 4000) to a player of its level.
        StaticData.PlayerParams.Level = 2;
        Launch.Find<HungarBottomBar>().Garage();
        var shop = Launch.Find<TankShopWindow>();
        // The click selects tank 1's row, which fills in TankInfo with its price.
        shop.GetComponentsInChildren<TankShopListElement>().First(e => e.TankParams.ID == 1).Click();
        Assert.Equal("3500", shop.TankInfo.BuyPrice.text);
        // The gun row shows the sheet's first level of class 0, +0.15 (built in +0.1), on the Damage 1.1 of tank 7 against the scale's 2.
        Launch.Find<HungarTopBar>().Back();
        Launch.Find<HungarBottomBar>().Techno();
        // The technology window works on the current tank, which is tank 7 here.
        Assert.Equal(7, StaticData.PlayerParams.TankID);
        Assert.Equal("625", Launch.Text(Launch.Find<TechnoWindow>().GetRow(Technology.Type.Gun), "bonusValue"));

        // The next launch reads the saved catalogues before any download.
        Launch.Fresh(player, keepData: true);
        Assert.Equal(3500, TankParamsList.GetTank(1).Price.Value);
        // The stored tank still has its Prefab, so the saved data is joined to the built-in
        // assets.
        Assert.NotNull(TankParamsList.GetTank(1).Prefab);
        Assert.Equal(0.15f, TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Gun).TankClass[0].Levels[0].TankStats[0].Value, 4);
    }

    [Fact]
    public void ADeviceThatWritesDecimalCommasReadsTheSheetsAndSendsItsStats()
    {
        var culture = CultureInfo.CurrentCulture;
        // The de-DE culture writes 1,05. The sheet values must still parse as 1.05 and 0.15.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var player = Launch.NewPlayerId();
            Launch.Hangar(playerId: player);
            Assert.True(SheetsParsed());
            Assert.Equal(1.05f, TankParamsList.GetTank(1).Params.First(p => p.Type == TankStat.StatType.Damage).Value, 4);
            Assert.Equal(0.15f, TechnologiesList.Instance.Technologies.First(t => t.TechnoType == Technology.Type.Gun).TankClass[0].Levels[0].TankStats[0].Value, 4);
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletShot, 4);
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletHit, 1);
            DataBaseManager.SendPlayerInfo();
            // 1 hit out of 4 shots is an accuracy of 0.25. It must reach the server with a dot,
            // not "0,25".
            Assert.True(EngineLoop.RunUntil(() => Server.Query($"select accu from users where id = '{player}'").FirstOrDefault()?[0] == "0.25", 10));
        }
        finally
        {
            // The original culture is restored even when a check fails.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ASavedCatalogueOfAHigherVersionThanTheSheetStaysInUse()
    {
        var player = Launch.NewPlayerId();
        Launch.Hangar(playerId: player);
        Assert.True(SheetsParsed());
        // A catalogue saved from a sheet of version 3, as Parser saves one, in which tank_1 costs 2000.
        var tanks = TankParamsList.Instant.TankParams;
        tanks.First(t => t.ID == 1).Price.Value = 2000;
        // Saved the same way the catalogue is kept: serialized, encrypted with Rijndael and
        // written as hex, under the SHA1 of its key name.
        PlayerPrefs.SetString(SavePrefs.SHA1("TankParamsListTankParams"), SavePrefs.ConvertToHex(SavePrefs.EncryptByRijndael(SavePrefs.SerializeToBytes(tanks))));
        PlayerPrefs.SetString("TankParamsListVersion", "3");

        Launch.Fresh(player, keepData: true);
        EngineLoop.LoadScene("Load");
        // Find may return null before the hangar exists, so the check compares with true.
        Assert.True(EngineLoop.RunUntil(() => Launch.Find<HungarTopBar>()?.gameObject.activeInHierarchy == true, 30));
        Assert.True(SheetsParsed());
        // The sheet is still at version 2, lower than the saved 3. So the saved price of 2000 and
        // the version "3" both stay.
        Assert.Equal(2000, TankParamsList.GetTank(1).Price.Value);
        Assert.Equal("3", PlayerPrefs.GetString("TankParamsListVersion"));
    }
}

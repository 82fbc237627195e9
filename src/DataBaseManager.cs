/*
 * Static client-side gateway to a remote SQL backend. Each public call builds a text query for a
 * server function and passes it to a single-slot runner, which executes one SQLCommand at a time
 * and queues the rest in arrival order. Results come back as column names plus string rows.
 * PlayerSnapshot and its subclasses turn a row into fields by matching known column names.
 * CheckVersion must succeed first, because it sets the versionChecked flag that gates the save,
 * stats, bot, top and league calls; until then those calls return early with a default value or
 * with no callback at all. GetSecurityPrefix builds a time-and-SHA-1 suffix for a request string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using UnityEngine;
using System.Security.Cryptography;

public static class DataBaseManager
{
    public class PlayerSnapshot
    {
        public string ID;

        public PlayerParams PlayerParams;
        public int Experience;
        public int[] Technologies;

        public int GameWon;
        public int GameStart;
        public int Deaths;
        public int Kills;
        public double Accuracy;
        public int MoneyGain;

        /// <summary>
        /// data[i] is read as the value of columns[i], so data must be at least as long as columns.
        /// Unknown names, and empty names or values, are skipped and leave fields at their
        /// defaults. A value that does not parse makes Convert throw out of the constructor;
        /// GetBotsParams catches that per row.
        /// </summary>
        public PlayerSnapshot(string[] columns, string[] data)
        {
            PlayerParams = new PlayerParams();
            for (int i = 0; i < columns.Length; i++)
            {
                if(string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i])) continue;
                switch (columns[i])
                {
                    case "id":
                        ID = data[i];
                        break;
                    case "name":
                        PlayerParams.Name = data[i];
                        break;
                    case "exp":
                        Experience = Convert.ToInt32(data[i]);
                        // Derives the level from cumulative experience: level climbs while
                        // Experience still reaches AllExpToLevel(level), then steps back once,
                        // giving the highest level whose threshold is met. With hypothetical
                        // thresholds 0, 100 and 300 for levels 0 to 2 and Experience 150, the loop
                        // stops at 2 and the result is 1. Experience below the level-0 threshold
                        // yields -1.
                        int level = 0;
                        while (Experience >= Constants.AllExpToLevel(level)) level++;
                        level--;
                        PlayerParams.Level = level;
                        break;
                    case "region":
                        PlayerParams.Region = data[i];
                        break;
                    case "equip":
                        PlayerParams.EquipedCards = StringToMass(data[i]).ToList();
                        break;
                    case "tank":
                        PlayerParams.TankID = Convert.ToInt32(data[i]);
                        // Falls back to tank 0 when the stored id is past the end of the tank
                        // table, or when that tank's requirement is of type None with a negative
                        // value.
                        if(TankParamsList.Instant.TankParams.Length <= PlayerParams.TankID
                            || (TankParamsList.GetTank(PlayerParams.TankID).Requirements.Type == RequirementType.ReqType.None && TankParamsList.GetTank(PlayerParams.TankID).Requirements.Value < 0)) PlayerParams.TankID = 0;
                        break;
                    case "tech":
                        Technologies = StringToMass(data[i]);
                        break;
                    case "gamestart":
                        GameStart = Convert.ToInt32(data[i]);
                        break;
                    case "gamewon":
                        GameWon = Convert.ToInt32(data[i]);
                        break;
                    case "death":
                        Deaths = Convert.ToInt32(data[i]);
                        break;
                    case "kill":
                        Kills = Convert.ToInt32(data[i]);
                        break;
                    case "accu":
                        // Parsed with the invariant culture so a '.' decimal separator is read the
                        // same on any device locale, matching how SendPlayerInfo writes accuracy.
                        Accuracy = Convert.ToSingle(data[i], CultureInfo.InvariantCulture);
                        break;
                    case "moneygain":
                        MoneyGain = Convert.ToInt32(data[i]);
                        break;
                    case "league":
                        PlayerParams.League = Convert.ToInt32(data[i]);
                        break;
                    case "clan":
                        PlayerParams.Clan = data[i];
                        break;
                    case "clanname":
                        PlayerParams.ClanName = data[i];
                        break;
                }
            }
        }

        public PlayerSnapshot()
        {
        }
    }
    public class PlayerSnapshotWithPlace : PlayerSnapshot
    {
        public int Place;
        public PlayerSnapshotWithPlace(string[] columns, string[] data) : base(columns, data)
        {
            // Scans from the last column backwards and stops at the first non-empty "place", so if
            // the column appears twice the later one wins.
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i])) continue;
                if (columns[i] == "place")
                {
                    Place = Convert.ToInt32(data[i]);
                    break;
                }
            }
        }
    }
    public class PlayerSnapshotWithPlaceAndDelta : PlayerSnapshot
    {
        public int Place;
        public int DeltaExp;
        public int DeltaKill;
        public int DeltaWon;
        public PlayerSnapshotWithPlaceAndDelta(string[] columns, string[] data) : base(columns, data)
        {
            // Scans backwards without stopping, so for a repeated column the earliest occurrence
            // is assigned last and wins, unlike PlayerSnapshotWithPlace.
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i])) continue;
                switch (columns[i])
                {
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                    case "deltaexp":
                        DeltaExp = Convert.ToInt32(data[i]);
                        break;
                    case "deltakill":
                        DeltaKill = Convert.ToInt32(data[i]);
                        break;
                    case "deltawon":
                        DeltaWon = Convert.ToInt32(data[i]);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// League number plus an optional reward index; the parameterless form means league 0 with no
    /// reward.
    /// </summary>
    public class LeagueAndReward
    {
        public int League;
        public bool RewardGain;
        public int RewardIndex;
        public LeagueAndReward()
        {
            League = 0;
            RewardGain = false;
            RewardIndex = 0;
        }
        public LeagueAndReward(string[] columns, string[] data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i])) continue;
                switch (columns[i])
                {
                    case "league":
                        League = Convert.ToInt32(data[i]);
                        break;
                    // RewardGain becomes true only when a non-empty reward column is present, so a
                    // row without it reports no reward and RewardIndex stays 0.
                    case "reward":
                        RewardIndex = Convert.ToInt32(data[i]);
                        RewardGain = true;
                        break;
                }
            }
        }
    }

    public const string ServerAdress = "https://game-server.example/v3.php?";
    public const string HttpRequestPrefix = "req=";

    /// <summary>
    /// Filled by GetBotsParams, which clears it at the start of each request and adds rows when the
    /// response arrives.
    /// </summary>
    public static List<PlayerSnapshot> BotsParams = new List<PlayerSnapshot>();
    public static List<PlayerSnapshot> Users = new List<PlayerSnapshot>();


    /// <summary>
    /// The command now running; null means the runner is idle and the next ExecuteSQLCommand starts
    /// at once.
    /// </summary>
    private static SQLCommand currentCommand;
    /// <summary>
    /// Waiting commands in arrival order, drained one at a time by SQLCommandOver.
    /// </summary>
    private static List<SQLCommand> commandsQueue = new List<SQLCommand>();
    /// <summary>
    /// Set only by CheckVersionHandler when the server's highest locked version is not newer than
    /// the app; most requests below return early while it is false.
    /// </summary>
    private static bool versionChecked = false;


    /// <summary>
    /// Delimiter for the int lists stored in the equip and tech columns.
    /// </summary>
    private static char seporator = '|';

    /// <summary>
    /// Clears the flag before checking, so a repeated init always asks the server again instead of
    /// taking CheckVersion's shortcut.
    /// </summary>
    public static void InitDataBase(Action onInitOver)
    {
        versionChecked = false;
        CheckVersion(onInitOver);
    }

    /// <summary>
    /// Only one command is in flight at a time; anything arriving while another runs waits in
    /// commandsQueue until SQLCommandOver is called.
    /// </summary>
    public static void ExecuteSQLCommand(SQLCommand command)
    {
        if (currentCommand == null)
        {
            Debug.Log("SQL command send");
            currentCommand = command;
            currentCommand.Execute();
            Debug.Log("SQL command send over");
        }
        else
        {
            Debug.Log("SQL command added to queue");
            commandsQueue.Add(command);
        }
    }

    /// <summary>
    /// Must be called when a command finishes; otherwise currentCommand stays set and every later
    /// command only queues. It then starts the oldest waiting command, if there is one.
    /// </summary>
    public static void SQLCommandOver(SQLCommand command)
    {
        currentCommand = null;
        if (commandsQueue.Count > 0)
        {
            currentCommand = commandsQueue[0];
            commandsQueue.RemoveAt(0);
            currentCommand.Execute();
        }
    }

    /// <summary>
    /// 0 is the result for a blocked request, a thrown exception, an empty result or an unparsable
    /// value, as well as for a real version 0.
    /// </summary>
    public static void GetSaveVersion(Action<long> onGet)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            onGet?.Invoke(0);
            return;
        }
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from GetSaveVersion('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("');");
            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), (columns, data) =>
            {
                long version = 0;
                if (columns != null && data != null && data.Count > 0)
                {
                    try
                    {
                        // Only the first cell of the first row is read.
                        version = Convert.ToInt64(data[0][0]);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
                onGet?.Invoke(version);
            }, false, 2));

            Debug.Log("get save version from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetSaveVersion sql fail");
            Debug.Log(e);
            onGet?.Invoke(0);
        }
    }
    /// <summary>
    /// The server returns the save as Base64 text in the first cell of the first row, which is
    /// decoded here. null is passed for blocked requests, empty results or a failure while sending.
    /// </summary>
    public static void GetSave(Action<byte[]> onGet)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            onGet?.Invoke(null);
            return;
        }
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from GetSave('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("');");
            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), (columns, data) =>
            {
                if (data == null || data.Count == 0 || data[0].Length == 0)
                {
                    onGet?.Invoke(null);
                    return;
                }
                var saveBase64 = data[0][0];
                var saveData = Convert.FromBase64String(saveBase64);
                onGet?.Invoke(saveData);
            }, false, 10));


            Debug.Log("get save from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetSave sql fail");
            Debug.Log(e);
            onGet?.Invoke(null);
        }
    }
    /// <summary>
    /// One-way upload: the bytes are Base64-encoded so they fit inside a quoted SQL string, and
    /// nothing is reported back to the caller.
    /// </summary>
    public static void SendSave(byte[] saveData, long version)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            var saveBase64 = Convert.ToBase64String(saveData);
            var commandText = new StringBuilder();
            commandText.Append("select * from SetSave('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("','");
            commandText.Append(version);
            commandText.Append("','");
            commandText.Append(saveBase64);
            commandText.Append("');");

            ExecuteSQLCommand(new SQLCommandSendOnly(commandText.ToString(), null, true, 10));
            Debug.Log("send save to sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.SendSave sql fail");
            Debug.Log(e);
        }
    }


    /// <summary>
    /// Maps one hex digit to its value by character code: codes below 58 are '0' to '9' and lose
    /// 48, the rest lose 87, so 'b' (98) gives 11. Only digits and lowercase 'a' to 'f' give values
    /// in 0 to 15.
    /// </summary>
    public static int GetHexVal(char hex)
    {
        var val = (int)hex;
        return val - (val < 58 ? 48 : 87);
    }




    /// <summary>
    /// Skips the server when the check has already passed; otherwise it requests the locked version
    /// and continues in CheckVersionHandler.
    /// </summary>
    public static void CheckVersion(Action onCheckOver = null)
    {
        if(versionChecked)
        {
            onCheckOver?.Invoke();
            return;
        }

        ExecuteSQLCommand(new SQLCommandGetValues("select * from GetLockVersion();", (columns, data) => CheckVersionHandler(columns, data, onCheckOver)));
    }

    /// <summary>
    /// Takes the highest version among the first cells of all rows and compares it with the running
    /// app. If it is not newer, the client is marked checked and the callback runs. If it is newer,
    /// the update prompt is shown and onCheckOver is not invoked. An empty response or a parse
    /// error still invokes onCheckOver but leaves versionChecked false, so gated calls keep
    /// returning early.
    /// </summary>
    private static void CheckVersionHandler(string[] columns, List<string[]> data, Action onCheckOver)
    {
        if (columns != null && data != null && data.Count > 0)
        {
            int newVersion = 0;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].Length == 0 || string.IsNullOrEmpty(data[i][0])) continue;
                    var checkVersion = VersionToInt(data[i][0]);
                    if (newVersion < checkVersion)
                        newVersion = checkVersion;
                }
                var currentVersion = VersionToInt(Application.version);
                if (newVersion <= currentVersion)
                {
                    versionChecked = true;
                    onCheckOver?.Invoke();
                }
                else
                {
                    UpdateAvaible.ShowStatic(true);
                }
            }
            catch (Exception e)
            {
                onCheckOver?.Invoke();
                Debug.Log("SQL Check Version error");
                Debug.Log(e);
            }
        }
        else
        {
            onCheckOver?.Invoke();
        }
    }


    /// <summary>
    /// Packs a dotted version into an int with two decimal digits per part, last part lowest:
    /// "(1.2.3)" is trimmed to "1.2.3" and becomes 3 + 2*100 + 1*10000 = 10203. Ordering holds only
    /// while each part stays below 100, and a non-numeric part throws.
    /// </summary>
    public static int VersionToInt(string version)
    {
        version = version.Trim(new char[] { '(', ')' });
        var parts = version.Split('.');
        var result = 0;
        for (int i = parts.Length - 1, j = 0; i >= 0; i--, j++)
        {
            result += Convert.ToInt32(parts[i]) * (int)Mathf.Pow(100, j);
        }
        return result;
    }

    /// <summary>
    /// Calls updateUser with positional arguments, so the order of the appends must match the
    /// server function's parameter list. Text values are quoted and escaped; numbers are written
    /// bare.
    /// </summary>
    public static void SendPlayerInfo()
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from updateUser('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("','");
            commandText.Append(EscapeSql(StaticData.PlayerParams.Name));
            commandText.Append("',");
            // Total experience is the cumulative experience needed for the current level plus the
            // progress inside it. This matches how PlayerSnapshot turns the exp column back into a
            // level.
            commandText.Append((int)(Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience)));
            commandText.Append(",'");
            commandText.Append(EscapeSql(StaticData.PlayerParams.Region));
            commandText.Append("','");
            commandText.Append(MassToString(StaticData.PlayerParams.EquipedCards.ToArray()));
            commandText.Append("',");
            // Tank ids above 3 are sent as 0, and the tech list is taken for the same id so the
            // two values agree.
            commandText.Append(StaticData.PlayerParams.TankID > 3? 0 : StaticData.PlayerParams.TankID);
            commandText.Append(",'");
            commandText.Append(MassToString(StaticData.Technologies[StaticData.PlayerParams.TankID > 3? 0 : StaticData.PlayerParams.TankID]));
            commandText.Append("',");
            commandText.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));
            commandText.Append(',');
            commandText.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
            commandText.Append(',');
            commandText.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death));
            commandText.Append(',');
            commandText.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill));
            commandText.Append(',');
            // Hits divided by shots, left at 0 when nothing was shot. The "##0.0##" invariant
            // format gives 0.4567 -> "0.457" and 0.5 -> "0.5".
            var accuracy = 0.0;
            if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot) > 0) accuracy = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
            commandText.Append(accuracy.ToString("##0.0##", CultureInfo.InvariantCulture));
            commandText.Append(',');
            commandText.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain));
            commandText.Append(");");

            ExecuteSQLCommand(new SQLCommandSendOnly(commandText.ToString(), null, false, 2));
            Debug.Log("sql stats sended");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.SendPlayerInfo sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Logs every cell of a result row by row; it fits the SQLCommandGetValues callback signature
    /// for inspecting a query.
    /// </summary>
    public static void DebugLogSQLHendler(string[] columns, List<string[]> data)
    {
        if (columns == null || data == null)
        {
            Debug.Log("DebugLogSQLHendler is empty");
            return;
        }

        Debug.Log("DebugLogSQLHendler:");
        for (int i = 0; i < data.Count; i++)
        {
            for (int j = 0; j < data[i].Length; j++)
            {
                Debug.Log(data[i][j]);
            }
        }
        Debug.Log("DebugLogSQLHendler over");
    }

    /// <summary>
    /// Clears BotsParams immediately, then starts a 2-second timer that invokes onBotsGain whether
    /// or not the response has arrived; the response callback only fills the list. Blocked calls,
    /// or a count of 0 or less, invoke onBotsGain at once with an empty list.
    /// </summary>
    public static void GetBotsParams(int level, int count, Action onBotsGain)
    {
        if(BotsParams == null)
        {
            BotsParams = new List<PlayerSnapshot>();
        }
        else
        {
            BotsParams.Clear();
        }
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID) || count <= 0)
        {
            onBotsGain?.Invoke();
            return;
        }
        Timer.StartTimer(2, () => onBotsGain?.Invoke());
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from getBots(");
            // Sets the experience window for bots. The lower bound is the threshold of level - 1
            // minus a quadratic share of this level's threshold; the upper bound is the threshold
            // of level + 1. At level 10 the share is -5.57705e-05*100 + 0.0122211*10 + 0.0216634,
            // about 0.1383, so roughly 13.8% of AllExpToLevel(10) is taken off.
            float levelExp = Constants.AllExpToLevel(level - 1);
            levelExp -= Constants.AllExpToLevel(level) * (-5.57705e-05f * level * level + 0.0122211f * level + 0.0216634f);
            float levelExpMaxModifire = Constants.AllExpToLevel(level + 1);
            commandText.Append(levelExp.ToString("F0"));
            commandText.Append(',');
            commandText.Append(levelExpMaxModifire.ToString("F0"));
            commandText.Append(',');
            commandText.Append(count);
            commandText.Append(");");
            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), (columns, data) =>
            {
                if (columns == null || data == null || data.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < data.Count; i++)
                {
                    var find = false;

                    PlayerSnapshot newBotPlayerInfo = null;
                    try
                    {
                        newBotPlayerInfo = new PlayerSnapshot(columns, data[i]);
                    }
                    catch (Exception)
                    {

                    }

                    // Drops rows that fail to parse, have no name, share the local player's name
                    // or repeat a name already kept, so the list may hold fewer than count
                    // entries.
                    if (newBotPlayerInfo == null || string.IsNullOrEmpty(newBotPlayerInfo.PlayerParams.Name) || newBotPlayerInfo.PlayerParams.Name == StaticData.PlayerParams.Name) continue;
                    for (int j = 0; j < BotsParams.Count; j++)
                    {
                        if (newBotPlayerInfo.PlayerParams.Name == BotsParams[j].PlayerParams.Name)
                        {
                            find = true;
                            break;
                        }
                    }

                    if (find)
                    {
                        continue;
                    }
                    BotsParams.Add(newBotPlayerInfo);
                }
            }));


            Debug.Log("get bots from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetBotsParams sql fail");
            Debug.Log(e);
        }
    }


    /// <summary>
    /// Passes the raw rows to onTopGain. When blocked, it returns without ever calling the
    /// callback, unlike the save calls.
    /// </summary>
    public static void GetTop(Action<string[], List<string[]>> onTopGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID)) return;
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from getTop('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), onTopGain));

            Debug.Log("get top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetTop sql fail");
            Debug.Log(e);
        }
    }
    /// <summary>
    /// Same as GetTop, but narrowed to the player's region, which is escaped because it is free
    /// text.
    /// </summary>
    public static void GetTopLocal(Action<string[], List<string[]>> onTopGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID)) return;
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from getTopLocal('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("','");
            commandText.Append(EscapeSql(StaticData.PlayerParams.Region));
            commandText.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), onTopGain));

            Debug.Log("get local top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetTopLocal sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Unparsed rows go to onGain, which is not called when the request is blocked.
    /// </summary>
    public static void GetMyLeague(Action<string[], List<string[]>> onGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID)) return;
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from getWeekLeagueRewardsTest('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), onGain));

            Debug.Log("get my league from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetMyLeague sql fail");
            Debug.Log(e);
        }
    }

    public static void GetWeekLeague(Action<string[], List<string[]>> onGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID)) return;
        try
        {
            var commandText = new StringBuilder();
            commandText.Append("select * from getWeekLeagueExp('");
            commandText.Append(GameCenterManager.PlayerID);
            commandText.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(commandText.ToString(), onGain));

            Debug.Log("get week league from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetWeekLeague sql fail");
            Debug.Log(e);
        }
    }

    public static void GetPlayersByParams(string name = "", string region = "", int level = -1, int league = -1)
    {
        
    }

    /// <summary>
    /// Builds a snapshot of the local player from local counters rather than the server, using the
    /// same experience total and accuracy formula as SendPlayerInfo. Technologies is indexed by the
    /// current TankID.
    /// </summary>
    public static PlayerSnapshot GetCurrentPlayerSnapshot()
    {
        var result = new PlayerSnapshot();
        var accuracy = 0.0;
        if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot) > 0) accuracy = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
        result.ID = GameCenterManager.PlayerID;
        result.PlayerParams = StaticData.PlayerParams;

        result.Experience = (int)(Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience));
        result.Technologies = StaticData.Technologies[StaticData.PlayerParams.TankID];

        result.GameWon = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon);
        result.GameStart = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart);
        result.Deaths = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        result.Kills = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
        result.Accuracy = accuracy;
        result.MoneyGain = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain);

        return result;
    }


    /// <summary>
    /// Joins items with the separator, so [3, 0, 7] becomes "3|0|7"; an empty array gives an empty
    /// string.
    /// </summary>
    private static string MassToString<T>(T[] list)
    {
        var result = new StringBuilder();
        for (int i = 0; i < list.Length; i++)
        {
            result.Append(list[i]);
            if (i < list.Length - 1) result.Append(seporator);
        }
        return result.ToString();
    }
    /// <summary>
    /// Inverse of MassToString: "3|0|7" becomes [3, 0, 7]. Every part must parse as an int. An
    /// empty string splits into one empty part that Convert.ToInt32 rejects, so the snapshot
    /// constructors skip empty values before calling this.
    /// </summary>
    private static int[] StringToMass(string data)
    {
        var parts = data.Split(seporator);
        var result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = Convert.ToInt32(parts[i]);
        }
        return result;
    }
    /// <summary>
    /// Doubles single quotes so text stays inside its quoted SQL literal, so it's becomes it''s;
    /// null passes through unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Returns "&amp;time=&lt;t&gt;&amp;hash=&lt;h&gt;" for appending to a request. t is
    /// synchronized time when it is initialized, otherwise the device's UTC clock, in the universal
    /// sortable "u" format. h is the lowercase hex SHA-1 of a fixed prefix, the SecurityKey
    /// resource, the certificate fingerprint, data and t, joined in that order. Both parts use the
    /// same time string, so the sent t is exactly the one hashed.
    /// </summary>
    public static string GetSecurityPrefix(string data)
    {
        var result = new StringBuilder();
        string time = (SynchronizedTime.Initialized ? SynchronizedTime.Time : System.DateTime.UtcNow).ToString("u");
        result.Append("&time=");
        result.Append(time);

        var checkSum = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("HASH_SEED_PLACEHOLDER" + Resources.Load<SecurityKey>("SecurityKey").Key + CertificateSHA1Fingerprint.getCertificateSHA1Fingerprint() + data + time));

        result.Append("&hash=");
        var stringBuilder = new StringBuilder();
        // Each byte becomes two lowercase hex digits, giving 40 characters for the 20-byte SHA-1
        // digest.
        for (int i = 0; i < checkSum.Length; ++i)
        {
            stringBuilder.Append(checkSum[i].ToString("x2"));
        }
        result.Append(stringBuilder);
        return result.ToString();
    }
}

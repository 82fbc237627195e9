/*
 * Drives the clan screen: a lock message below the required level, a searchable top-clans list,
 * and the member list of either the player's clan or a clan picked from the list. Show(args)
 * starts a my-clan query and picks a mode, and Show(int) clears rows and widgets, updates tabs and
 * dispatches on that mode. Database queries return later through static handlers that replace the
 * shared static lists and redraw only when the live instance is still in the matching mode. The
 * instance field, the clan snapshots and both lists are static, so static calls and handlers share
 * them with the window. Rows are pooled: existing children are reused, and when more are needed
 * the first row is cloned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

using static DataBaseManager;

/// <summary>
/// One clan list row; it keeps its snapshot and callback so that Click can hand this row's clan
/// back to the window.
/// </summary>
public class ClanRow : MonoBehaviour
{
    [SerializeField]
    private Text              place            = null;
    [SerializeField]
    private Text              name             = null;
    [SerializeField]
    private Text              members          = null;
    [SerializeField]
    private Text              exp              = null;

    private Action<ClanWindow.ClanSnapshot> onClick;
    private ClanWindow.ClanSnapshot clanSnapshot;

    /// <summary>
    /// Place and experience are passed apart from the snapshot; member count is shown against a
    /// fixed "/50", e.g. 12 members gives "12/50". A non-null playerBorder is the shared highlight,
    /// moved into this row.
    /// </summary>
    public void Show(int place, int experience, ClanWindow.ClanSnapshot clanSnapshot, Color fieldColor, Transform playerBorder, Action<ClanWindow.ClanSnapshot> onClick = null)
    {
        this.clanSnapshot = clanSnapshot;
        this.onClick = onClick;
        Image background = GetComponent<Image>();
        if (background != null)
            background.color = fieldColor;
        if (playerBorder != null)
        {
            // Assigning parent keeps the world position, so the local position is zeroed next to
            // center the border on this row.
            playerBorder.parent = transform;
            playerBorder.localPosition = Vector3.zero;
            playerBorder.gameObject.SetActive(true);
        }
        this.place.text = place.ToString();
        this.name.text = clanSnapshot.Name;
        this.members.text = clanSnapshot.Members + "/50";
        this.exp.text = experience.ToString();
        gameObject.SetActive(true);
    }

    public void SetPlace (int place)
    {
        this.place.text = place.ToString();
    }

    /// <summary>
    /// Rows shown without a callback ignore clicks.
    /// </summary>
    public void Click()
    {
        if (onClick != null)
            onClick(clanSnapshot);
    }
}

public class ClanWindow : AbstractScreen
{
    /// <summary>
    /// Below this level the window shows only the lock message and hides every tab.
    /// </summary>
    private const int levelRequest = 5;
    [SerializeField]
    private AnimatedButton    clansTab         = null;
    [SerializeField]
    private AnimatedButton    membersTab       = null;
    [SerializeField]
    private AnimatedButton    createTab        = null;

    [Space]
    [SerializeField]
    private Text              message          = null;

    [Space]
    [SerializeField]
    private GameObject        connectiongDots  = null;

    [Space]
    [SerializeField]
    private ClanJoinField     clanJoinField    = null;
    [SerializeField]
    private ClanSearchField   searchField      = null;
    [SerializeField]
    private ClanNameField     clanNameField    = null;

    [Space]
    [SerializeField]
    private Color             defaultFieldColor;
    [SerializeField]
    private Color             selectedFieldColor;
    [SerializeField]
    private Transform         selectBorder = null;
    [SerializeField]
    private Transform         rowsParent = null;

    /// <summary>
    /// OtherMembersList is never kept here: Show stores it as MembersList, so the members handler
    /// redraws both own-clan and other-clan views.
    /// </summary>
    private ClanWindowType    currentType;

    private enum ClanWindowType
    {
        Lock, ClansList, MembersList, OtherMembersList
    }

    /// <summary>
    /// Set in Awake so static handlers, ForceRefresh and ForceShow can reach the live window.
    /// </summary>
    private static ClanWindow instance;

    /// <summary>
    /// Player's clan as returned by getMyClan or set through SetMyClan; null when the player has
    /// none.
    /// </summary>
    private static ClanSnapshot    myClan;
    /// <summary>
    /// Clan clicked in the list; null means the player's own clan is being viewed.
    /// </summary>
    private static ClanSnapshot    selectedClan;
    /// <summary>
    /// Clan whose members are on screen; it decides kick permission and is the clan id sent in a
    /// kick request.
    /// </summary>
    private static ClanSnapshot    currentClan;

    /// <summary>
    /// Replaced whole by GetMembersHandler only when a response yields members, and cleared when
    /// the viewed clan changes.
    /// </summary>
    private static List<PlayerSnapshotWithScore> membersList = new List<PlayerSnapshotWithScore>();
    public static List<ClanSnapshot> ClansList = new List<ClanSnapshot>();

    private List<LeaderboardPlayerWithButton> playerRows;
    private List<ClanRow> clanRows;

    /// <summary>
    /// Collects the rows already placed under rowsParent as the two pools; typing in the search
    /// field re-filters the cached clans without a new query.
    /// </summary>
    public override void Init ()
    {
        base.Init();

        playerRows = rowsParent.GetComponentsInChildren<LeaderboardPlayerWithButton>().ToList();
        clanRows = rowsParent.GetComponentsInChildren<ClanRow>().ToList();
        searchField.OnTextUpdate.AddListener(RefreshClans);
    }

    /// <summary>
    /// The my-clan query is asynchronous, so the mode below uses player params as they are now:
    /// level under 5 gives Lock, an empty clan id gives ClansList, otherwise MembersList.
    /// </summary>
    public override void Show (object[] args = null)
    {
        GetMyClan();
        base.Show(args);

        if (StaticData.PlayerParams.Level < levelRequest)
            Show((int)ClanWindowType.Lock);
        else if (string.IsNullOrEmpty(StaticData.PlayerParams.Clan))
            Show((int)ClanWindowType.ClansList);
        else
            Show((int)ClanWindowType.MembersList);
    }

    /// <summary>
    /// Does nothing when the window is missing or inactive; redrawing the current mode also
    /// re-sends its queries.
    /// </summary>
    public static void ForceRefresh ()
    {
        if (instance == null || instance.gameObject.activeInHierarchy == false)
            return;
        instance.Show((int)instance.currentType);
    }

    public static void ForceShow (int type)
    {
        if (instance == null || instance.gameObject.activeInHierarchy == false)
            return;
        // A negative type keeps the current mode.
        instance.Show(type >= 0 ? type : (int)(instance.currentType));
    }

    /// <summary>
    /// Above the level, the create tab shows only without a clan, the members tab only with one,
    /// and the clans tab always; the clans tab is pressed in ClansList mode, the members tab in any
    /// other.
    /// </summary>
    private void RefreshTabs ()
    {
        if (StaticData.PlayerParams.Level < levelRequest)
        {
            membersTab.gameObject.SetActive(false);
            clansTab.gameObject.SetActive(false);
            createTab.gameObject.SetActive(false);
            return;
        }
        if (string.IsNullOrEmpty(StaticData.PlayerParams.Clan))
        {
            createTab.gameObject.SetActive(true);
            membersTab.gameObject.SetActive(false);
        }
        else
        {
            createTab.gameObject.SetActive(false);
            membersTab.gameObject.SetActive(true);
        }
        clansTab.gameObject.SetActive(true);

        if (currentType == ClanWindowType.ClansList)
        {
            clansTab.SetPress();
            membersTab.SetRelease();
        }
        else
        {
            membersTab.SetPress();
            clansTab.SetRelease();
        }
    }

    /// <summary>
    /// Every mode starts from a blank screen because rows, widgets and tabs are reset before the
    /// switch.
    /// </summary>
    public void Show (int type)
    {
        currentType = (ClanWindowType)type;

        HideRows();
        HideElements();
        RefreshTabs();

        switch (currentType)
        {
            case ClanWindowType.Lock:
                ShowLock();
                break;
            case ClanWindowType.ClansList:
                ShowClan();
                break;
            case ClanWindowType.MembersList:
                // MembersList always means the player's own clan, so any earlier selection is
                // dropped.
                selectedClan = null;
                ShowMembers();
                break;
            case ClanWindowType.OtherMembersList:
                // selectedClan set by SelectClan is kept so ShowMembers takes the other-clan
                // branch.
                currentType = ClanWindowType.MembersList;
                ShowMembers();
                break;
        }
    }

    public void HideRows ()
    {
        for (int i = 0; i < playerRows.Count; i++)
        {
            playerRows[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < clanRows.Count; i++)
        {
            clanRows[i].gameObject.SetActive(false);
        }
    }

    public void HideElements ()
    {
        connectiongDots.SetActive(false);
        searchField.Hide();
        clanNameField.Hide();
        clanJoinField.Hide();
        message.gameObject.SetActive(false);
        // The border comes back only when a row for the player's clan or the player takes it.
        selectBorder.gameObject.SetActive(false);
    }
    private void ShowLock ()
    {
        message.text = string.Format(Localizator.s("clan_req_level"), levelRequest);
        message.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only players without a clan get the search field; the query asks getClansTop for 10 clans
    /// when joined and passes -1 otherwise. The cached list is drawn at once and redrawn when the
    /// response arrives.
    /// </summary>
    private void ShowClan ()
    {
        bool clanJoined = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);
        if (!clanJoined)
        {
            searchField.Show();
        }
        GetClans((clanJoined ? 10 : -1));
        RefreshClans(searchField.SearchPath);
    }

    /// <summary>
    /// Filter is a case-insensitive substring test, e.g. "wol" matches "Wolves". The row slot is
    /// chosen by list index, so filtered-out entries leave their slots hidden; the player's clan
    /// gets the selected color and border.
    /// </summary>
    private void RefreshClans (string path = null)
    {
        HideRows();
        for (int i = 0; i < ClansList.Count; i++)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (ClansList[i].Name.ToLower().Contains(path.ToLower()) == false)
                    continue;
            }
            ClanRow field = GetClanRow(i);
            if (ClansList[i].Id == StaticData.PlayerParams.Clan)
                field.Show(ClansList[i].Place, ClansList[i].Score, ClansList[i], selectedFieldColor, selectBorder, SelectClan);
            else
                field.Show(ClansList[i].Place, ClansList[i].Score, ClansList[i], defaultFieldColor, null, SelectClan);
        }
    }
    /// <summary>
    /// When the pool is too small the first row is cloned as a template. Instantiate copies
    /// children, so the border is first lifted off the template if it sits there, then put back on
    /// its former parent.
    /// </summary>
    private ClanRow GetClanRow (int index)
    {
        if (clanRows.Count <= index)
        {
            Transform border = selectBorder.parent;
            if (border == clanRows[0].transform)
            {
                selectBorder.SetParent(clanRows[0].transform.parent);
            }
            ClanRow instance = Instantiate(clanRows[0], clanRows[0].transform.parent);
            clanRows.Add(instance);
            selectBorder.SetParent(border);
            return instance;
        }
        return clanRows[index];
    }

    /// <summary>
    /// Own clan is shown when nothing is selected or the selection has myClan's id; &amp;&amp;
    /// binds tighter than ||, so the test is null selection or (myClan set and ids equal).
    /// </summary>
    private void ShowMembers ()
    {
        bool clanJoined = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);

        if (selectedClan == null || (myClan != null) && selectedClan.Id == myClan.Id)
        {
            clanNameField.Show(myClan);
            clanJoinField.ShowLeave(myClan);
            // The cached members are dropped only when switching from another clan, so reopening
            // the own clan shows the old list until the response arrives.
            if (currentClan != myClan)
                membersList.Clear();
            // Falls back to the clan id in player params while the my-clan query has not answered.
            GetMembers(myClan != null ? myClan.Id : StaticData.PlayerParams.Clan);
            currentClan = myClan;
        }
        else
        {
            clanNameField.Show(selectedClan);
            // A join button is offered only to players without a clan; this clan's members were
            // already requested in SelectClan.
            if (!clanJoined)
            {
                clanJoinField.ShowJoin(selectedClan);
            }
            currentClan = selectedClan;
        }

        // Draws whatever is cached now; GetMembersHandler redraws with fresh data.
        RefreshMembers();
    }

    /// <summary>
    /// Rank shown is list position i + 1, not the Place field. The player's own row is highlighted
    /// with no button; when the viewed clan's OwnerId is the player, every other row gets a kick
    /// button; otherwise rows have no action.
    /// </summary>
    private void RefreshMembers ()
    {
        HideRows();
        for (int i = 0; i < membersList.Count; i++)
        {
            LeaderboardPlayerWithButton field = GetLeaderboardPlayerField(i);
            if (membersList[i].ID == GameCenterManager.PlayerID)
                field.Show(i + 1, membersList[i].Score, membersList[i], selectedFieldColor, selectBorder, null, string.Empty);
            else if (currentClan != null && currentClan.OwnerId == GameCenterManager.PlayerID)
                field.Show(i + 1, membersList[i].Score, membersList[i], defaultFieldColor, null, KickMember, Localizator.s("kick"));
            else
                field.Show(i + 1, membersList[i].Score, membersList[i], defaultFieldColor, null, null, string.Empty);
        }
    }

    /// <summary>
    /// Same pooling as GetClanRow: clone the first row, keeping the border off the clone.
    /// </summary>
    private LeaderboardPlayerWithButton GetLeaderboardPlayerField(int index)
    {
        if (playerRows.Count <= index)
        {
            Transform border = selectBorder.parent;
            if (border == playerRows[0].transform)
            {
                selectBorder.SetParent(playerRows[0].transform.parent);
            }
            LeaderboardPlayerWithButton instance = Instantiate(playerRows[0], playerRows[0].transform.parent);
            playerRows.Add(instance);
            selectBorder.SetParent(border);
            return instance;
        }
        return playerRows[index];
    }

    /// <summary>
    /// Clearing first stops the previous clan's members appearing under the new name before the
    /// query answers.
    /// </summary>
    private void SelectClan(ClanSnapshot clan)
    {
        selectedClan = clan;
        membersList.Clear();
        GetMembers(selectedClan.Id);
        Show((int)ClanWindowType.OtherMembersList);
    }

    public void CreateClan ()
    {
        CreateClanPopup.ShowStatic();
    }

    /// <summary>
    /// Registers the instance and starts the my-clan query as soon as the object wakes.
    /// </summary>
    private void Awake ()
    {
        instance = this;
        GetMyClan();
    }

    private void Destroy ()
    {
        instance = null;
    }

    /// <summary>
    /// Filled from one result row by matching column names. Columns are read last to first, so when
    /// a name repeats the first occurrence is assigned last and wins; an empty name or value leaves
    /// the field at null or 0. Convert.ToInt32 throws on non-numeric text.
    /// </summary>
    public class ClanSnapshot
    {
        public string Id;
        public string Name;
        public string Owner;
        public string OwnerId;
        public int Members;
        public int Place;
        public int Score;

        public ClanSnapshot (string[] columns, string[] data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                    continue;
                switch (columns[i])
                {
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                    case "members":
                        Members = Convert.ToInt32(data[i]);
                        break;
                    case "score":
                        Score = Convert.ToInt32(data[i]);
                        break;
                    case "id":
                        Id = data[i];
                        break;
                    case "name":
                        Name = data[i];
                        break;
                    case "owner":
                        Owner = data[i];
                        break;
                    case "ownerid":
                        OwnerId = data[i];
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside the quoted literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string EscapeSql (string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns silently when offline or not authorized, and then onGet never runs. With count 10
    /// the text is select * from getClansTop('id',10); errors while building or queuing are logged,
    /// not rethrown.
    /// </summary>
    public static void GetClans (int count, Action onGet = null)
    {
        if (DataBasePing.IsOnline == false || GameCenterManager.Autorized == false)
        {
            return;
        }
        try
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select * from getClansTop(\'");
            builder.Append(EscapeSql(GameCenterManager.PlayerID));
            builder.Append("\',");
            builder.Append(count);
            builder.Append(");");
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(builder.ToString(), (string[] column, List<string[]> data) =>  { GetClansHandler(column, data, onGet); }, false, 2f, "getClans"));
            // Logged once the command is queued; the rows arrive later in GetClansHandler.
            Debug.Log("get clans from sql done");
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetClans sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Rows that fail to parse are dropped, and only ids starting with "clan" are kept. An empty
    /// result leaves the previous ClansList in place; the redraw uses the current search text and
    /// happens only in ClansList mode.
    /// </summary>
    private static void GetClansHandler (string[] columns, List<string[]> data, Action onGet)
    {
        List<ClanSnapshot> clans = new List<ClanSnapshot>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                ClanSnapshot newSnapShot = new ClanSnapshot(columns, data[i]);
                if (string.IsNullOrEmpty(newSnapShot.Id) == false && newSnapShot.Id.StartsWith("clan"))
                    clans.Add(newSnapShot);
            }
            catch (Exception e) { }
        }
        if (clans.Count > 0)
            ClansList = clans;

        if (instance != null && instance.currentType == ClanWindowType.ClansList)
            instance.RefreshClans(instance.searchField.SearchPath);

        if (onGet != null)
            onGet();
    }

    /// <summary>
    /// The base constructor parses the player fields; score and place are read with the same
    /// reverse column scan.
    /// </summary>
    public class PlayerSnapshotWithScore : PlayerSnapshot
    {
        public int Score;
        public int Place;

        public PlayerSnapshotWithScore (string[] columns, string[] data) : base (columns, data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                    continue;
                switch (columns[i])
                {
                    case "score":
                        Score = Convert.ToInt32(data[i]);
                        break;
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Same guard and error logging as GetClans; the clan id is quoted as the single argument of
    /// getClanMembers.
    /// </summary>
    public static void GetMembers (string clanId)
    {
        if (DataBasePing.IsOnline == false || GameCenterManager.Autorized == false)
        {
            return;
        }
        try
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select * from getClanMembers(\'");
            builder.Append(EscapeSql(clanId));
            builder.Append("\');");
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(builder.ToString(), GetMembersHandler, false, 2f, "getClanMembers"));
            Debug.Log("get clan members from sql done");
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetMembers sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Keeps only ids starting with "w". An empty result leaves membersList unchanged, so after
    /// SelectClan's clear a clan with no valid members shows no rows.
    /// </summary>
    private static void GetMembersHandler (string[] columns, List<string[]> data)
    {
        List<PlayerSnapshotWithScore> members = new List<PlayerSnapshotWithScore>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                PlayerSnapshotWithScore newSnapShot = new PlayerSnapshotWithScore(columns, data[i]);
                if (string.IsNullOrEmpty(newSnapShot.ID) == false && newSnapShot.ID.StartsWith("w"))
                    members.Add(newSnapShot);
            }
            catch (Exception e) { }
        }
        if (members.Count > 0)
            membersList = members;

        if (instance != null && instance.currentType == ClanWindowType.MembersList)
            instance.RefreshMembers();
    }

    /// <summary>
    /// onComplete runs only when the response has at least one non-empty row.
    /// </summary>
    public static void GetMyClan (Action onComplete = null)
    {
        if (DataBasePing.IsOnline == false || GameCenterManager.Autorized == false)
        {
            return;
        }
        try
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select * from getMyClan(\'");
            builder.Append(EscapeSql(GameCenterManager.PlayerID));
            builder.Append("\');");
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(builder.ToString(), (string[] columns, List<string[]> data) => { GetMyClanHandler(columns, data, onComplete); }, false, 2f, "getMyClan"));
            Debug.Log("get my clan from sql done");
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception: ClanWindow.GetMyClan sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Keeps myClan and player params in step; clanSnapshot must be non-null since its fields are
    /// read.
    /// </summary>
    public static void SetMyClan (ClanSnapshot clanSnapshot)
    {
        myClan = clanSnapshot;
        StaticData.PlayerParams.Clan = clanSnapshot.Id;
        StaticData.PlayerParams.ClanName = clanSnapshot.Name;
    }

    /// <summary>
    /// Clears the clan in the same three places SetMyClan fills.
    /// </summary>
    public static void ResetMyClan ()
    {
        myClan = null;
        StaticData.PlayerParams.Clan = null;
        StaticData.PlayerParams.ClanName = null;
    }

    /// <summary>
    /// An empty response returns without onComplete. An id of "noclan" in any case clears the
    /// membership, an id starting with "clan" sets it, and other ids change nothing but onComplete
    /// still runs; ClanName is not touched here.
    /// </summary>
    private static void GetMyClanHandler (string[] columns, List<string[]> data, Action onComplete)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            return;
        }
        else
        {
            ClanSnapshot snapshot = new ClanSnapshot(columns, data[0]);
            if (snapshot.Id.ToLower() == "noclan")
            {
                myClan = null;
                StaticData.PlayerParams.Clan = null;
            }
            else if (snapshot.Id.ToLower().StartsWith("clan"))
            {
                myClan = snapshot;
                StaticData.PlayerParams.Clan = snapshot.Id;
            }
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Asks for confirmation first; the confirm callback sends the request, then closes the popup.
    /// </summary>
    private void KickMember (PlayerSnapshot playerSnapshot)
    {
        PopupWindow.Show(Localizator.s("Warning!"), string.Format(Localizator.s("realykickmember"), playerSnapshot.PlayerParams.Name), Localizator.s("kick").ToUpper(), Localizator.s("cancel").ToUpper(), 2,
            () =>
            {
                KickMemberRequest(playerSnapshot);
                PopupWindow.HideStatic();
            });
    }

    /// <summary>
    /// Sends the owner's id, the member's id and currentClan's id, so the kick targets the clan on
    /// screen when confirmed.
    /// </summary>
    private void KickMemberRequest (PlayerSnapshot playerSnapshot)
    {
        if (DataBasePing.IsOnline == false || GameCenterManager.Autorized == false)
        {
            return;
        }
        try
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select * from kickFromClan(\'");
            builder.Append(EscapeSql(GameCenterManager.PlayerID));
            builder.Append("\',\'");
            builder.Append(EscapeSql(playerSnapshot.ID));
            builder.Append("\',\'");
            builder.Append(EscapeSql(currentClan.Id));
            builder.Append("\');");
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(builder.ToString(), KickMemberHandler, false, 2f, "getClans"));
            Debug.Log("kick member from sql done");
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception: ClanWindow.KickMemberRequest sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// The first cell of the first row is the status. Known error codes are only logged; "DONE"
    /// calls ForceRefresh, which re-queries the current view so the kicked member disappears once
    /// the new member list arrives.
    /// </summary>
    private static void KickMemberHandler (string[] columns, List<string[]> data)
    {
        if (data == null || data.Count == 0 || data[0].Length == 0)
        {
            Debug.Log("ERROR: ClanWindow.KickMemberHandler wrong anser from sql");
            return;
        }
        switch (data[0][0])
        {
            case "ERROR_NotAutorized":
            case "ERROR_WrongUserId":
            case "ERROR_ClanNotExist":
            case "ERROR_IsNotOwner":
                Debug.Log("ERROR: ClanWindow.KickMemberHandler " + data[0][0]);
                break;
            case "DONE":
                Debug.Log("kick from clan was successful");
                ForceRefresh();
                break;
            default:
                Debug.Log("ERROR: ClanWindow.KickMemberHandler wrong anser from sql");
                Debug.Log(data[0][0]);
                break;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>The join or leave button of the shown clan.</summary>
public class ClanJoinField : MonoBehaviour
{
    public Text ButtonText;

    private ClanWindow.ClanSnapshot clan;
    private bool leave;

    public void ShowJoin(ClanWindow.ClanSnapshot clan)
    {
        Show(clan, false);
    }

    public void ShowLeave(ClanWindow.ClanSnapshot clan)
    {
        Show(clan, true);
    }

    private void Show(ClanWindow.ClanSnapshot clan, bool leave)
    {
        this.clan = clan;
        this.leave = leave;
        ButtonText.text = Localizator.s(leave ? "clan_leave" : "clan_join").ToUpper();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>The button's tap: joins or leaves the clan on the server.</summary>
    public void Click()
    {
        if (!DataBasePing.IsOnline || (!leave && clan == null)) return;
        var joined = clan;
        if (leave)
        {
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from leaveClan($1);", (columns, data) =>
            {
                if (columns == null) return;
                ClanWindow.ResetMyClan();
                // A player without a clan sees the clans list (ClanWindowType.ClansList).
                ClanWindow.ForceShow(1);
            }) { Values = new[] { GameCenterManager.PlayerID } });
        }
        else
        {
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from joinClan($1, $2);", (columns, data) =>
            {
                if (columns == null || data == null || data.Count == 0 || data[0][0] != "t") return;
                ClanWindow.SetMyClan(joined);
                // The clan as the server now counts it, with the player among its members.
                ClanWindow.GetMyClan(ClanWindow.ForceRefresh);
            }) { Values = new[] { GameCenterManager.PlayerID, joined.Id } });
        }
    }
}

using UnityEngine.UI;

/// <summary>The new clan popup: a name, checked as the clan window checks it, and the create button.</summary>
public class CreateClanPopup : StaticWindow<CreateClanPopup>
{
    public InputField NameInput;
    public Text Message;

    public const int MinNameLength = 3;
    public const int MaxNameLength = 16;

    public static void ShowStatic()
    {
        Instance.NameInput.text = string.Empty;
        Instance.Message.text = string.Empty;
        Instance.Open();
    }

    /// <summary>The create button.</summary>
    public void Create()
    {
        string name = NameInput.text.Trim();
        if (name.Length < MinNameLength || name.Length > MaxNameLength)
        {
            Message.text = Localizator.s("clan_name_length");
            return;
        }
        if (StaticData.PlayerParams.Level < 5)
        {
            Message.text = Localizator.s("clan_req_level");
            return;
        }
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from createClan($1, $2);", (columns, data) =>
        {
            if (columns == null || data == null || data.Count == 0 || string.IsNullOrEmpty(data[0][0]))
            {
                Message.text = Localizator.s("clan_name_taken");
                return;
            }
            Hide();
            // The player now owns a clan, so the window shows its members list (ClanWindowType.MembersList).
            ClanWindow.GetMyClan(() => ClanWindow.ForceShow(2));
        }) { Values = new[] { GameCenterManager.PlayerID, name } });
    }
}

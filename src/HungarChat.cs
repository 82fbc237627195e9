/*
 * Chat panel with a common and a clan tab that polls the database and renders whichever list is
 * selected. Every two seconds of unscaled time Update calls CheckMessages, which queries the
 * selected chat from the last message id already held and hands the reply to HungarChatData. When
 * that data raises a changed event, RefreshMessages redraws the list and pins the scroll to the
 * bottom. SendMessage posts the input text through a send-only command and clears the field. The
 * clan tab is interactive only when the player has a clan.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HungarChat : MonoBehaviour
{
    [SerializeField]
    private HungarChatMessageController messageController;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private ScrollRect scrollrect;

    [SerializeField] 
    private Transform tabsParent;
    /// <summary>
    /// Found under tabsParent in hierarchy order; index 0 is the common tab and 1 the clan tab,
    /// matching the ChatType values ChooseChat casts to.
    /// </summary>
    private AnimatedButton[] tabs;

    [SerializeField]
    private GameObject offlineMessage;

    private float checkTimer;
    /// <summary>
    /// Number of further frames in which Update forces the scroll back to the bottom after a
    /// redraw.
    /// </summary>
    private int refreshScrollBar = 0;

    private ChatType chatType = ChatType.Common;

    public void Awake()
    {
        RectTransform rect = GetComponent<RectTransform>();
        
        tabs = tabsParent.GetComponentsInChildren<AnimatedButton>();
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].Init();
        }
        // Tabs must be initialized first because ChooseChat presses and releases them.
        ChooseChat((int) chatType);
        tabs[1].interactable = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);

        // Either event redraws the currently selected list; OnDestroy removes both listeners.
        HungarChatData.CommonMessagesChanged.AddListener(RefreshMessages);
        HungarChatData.ClanMessagesChanged.AddListener(RefreshMessages);
    }

    public void Show()
    {
        tabs[1].interactable = !string.IsNullOrEmpty(StaticData.PlayerParams.Clan);
        ChooseChat((int)ChatType.Common);
        CheckMessages();
    }

    void CheckMessages()
    {
        // Without an authorized, verified player with an id, the offline notice shows and no query
        // is sent.
        if (!GameCenterManager.Autorized || !DataBasePing.IsVerifiedUser || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            offlineMessage.SetActive(true);
            return;
        }
        else
        {
            offlineMessage.SetActive(false);
        }

        // Builds a query such as select * from getcommonchat(42,'id'), passing the last id already
        // held (-1 before any reply); single quotes in the player id are doubled for the SQL
        // literal.
        StringBuilder builder = new StringBuilder();
        builder.Append("select * from ");
        switch (chatType)
        {
            case ChatType.Common:
                builder.Append("getcommonchat");
                break;
            case ChatType.Clan:
                builder.Append("getclanchat");
                break;
        }
        builder.Append("(");
        switch (chatType)
        {
            case ChatType.Common:
                builder.Append(HungarChatData.LastCommonId);
                break;
            case ChatType.Clan:
                builder.Append(HungarChatData.LastClanId);
                break;
        }
        builder.Append(",'");
        builder.Append(GameCenterManager.PlayerID.Replace("'", "''"));
        builder.Append("');");

        // The reply handler is bound to the chat the query was built for, so rows land in the
        // matching list even if the tab changes before the reply.
        Action<string[], List<string[]>> method;
        switch (chatType)
        {
            case ChatType.Common:
                method = HungarChatData.GetCommonMessages;
                break;
            case ChatType.Clan:
                method = HungarChatData.GetClanMessages;
                break;
            default:
                method = HungarChatData.GetCommonMessages;
                break;
        }
            
        SQLCommandGetValues sqlCommand = new SQLCommandGetValues(
            builder.ToString(),
            method,
            false,
            timeoutDelay:2,
            title: "chat"
        );
        DataBaseManager.ExecuteSQLCommand(sqlCommand);
    }

    void OnDestroy()
    {
        HungarChatData.CommonMessagesChanged.RemoveListener(RefreshMessages);
        HungarChatData.ClanMessagesChanged.RemoveListener(RefreshMessages);
    }
    /// <summary>
    /// Redraws the selected list, scrolls to the bottom, and asks Update to repeat the scroll on
    /// the next two frames.
    /// </summary>
    void RefreshMessages(long messageId)
    {
        List<HungarChatData.ChatMessage> messages;
        switch (chatType)
        {
            case ChatType.Clan:
                messages = HungarChatData.ClanMessages;
                break;
            case ChatType.Common:
            default:
                messages = HungarChatData.CommonMessages;
                break;
        }

        messageController.Show(messages);
        scrollrect.verticalNormalizedPosition = 0;
        refreshScrollBar = 2;
    }

    void Update()
    {
        checkTimer += Time.unscaledDeltaTime;

        if (refreshScrollBar > 0)
        {
            scrollrect.verticalNormalizedPosition = 0;
            refreshScrollBar--;
        }

        // Polls once the accumulated time passes two seconds, then restarts the timer.
        if (checkTimer > 2)
        {
            CheckMessages();
            checkTimer = 0;
        }
    }

    public void SendMessage()
    {
        // Empty input, or an unauthorized or unverified player, sends nothing and leaves the field
        // unchanged.
        if (!GameCenterManager.Autorized || !DataBasePing.IsVerifiedUser || inputField.text.Length < 1)
        {
            return;
        }

        string text = inputField.text;
        // Longer text is cut to its first 250 characters.
        if (text.Length > 250)
        {
            text = text.Remove(250);
        }

        StringBuilder builder = new StringBuilder();
        builder.Append("select ");
        switch (chatType)
        {
            case ChatType.Common:
                builder.Append("sendcommonchat");
                break;
            case ChatType.Clan:
                builder.Append("sendclanchat");
                break;
        }
        builder.Append("('");
        // A null player id becomes an empty string; the id and the text both have single quotes
        // doubled for the SQL literal.
        builder.Append((GameCenterManager.PlayerID ?? string.Empty).Replace("'", "''"));
        builder.Append("','");
        builder.Append(text.Replace("'", "''"));
        builder.Append("');");

        SQLCommandSendOnly sqlCommand = new SQLCommandSendOnly(
            builder.ToString(),
            null,
            usePost: false,
            timeoutDelay: 2,
            title: "chat_send"
        );
        DataBaseManager.ExecuteSQLCommand(sqlCommand);
        // Nothing here adds the sent text to the list; it appears once a poll returns it.
        inputField.text = string.Empty;
    }

    /// <summary>
    /// The tab index is cast straight to ChatType; the chosen tab is pressed, the others released,
    /// and the list redrawn without waiting for a poll.
    /// </summary>
    public void ChooseChat(int index)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i == index)
            {
                tabs[i].SetPress();
            }
            else
            {
                tabs[i].SetRelease();
            }
        }

        this.chatType = (ChatType) index;
        RefreshMessages(0);
    }

    enum ChatType
    {
        Common,
        Clan,
    }
}

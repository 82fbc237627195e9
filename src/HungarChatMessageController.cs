/*
 * Renders a list of chat messages as a vertical stack of pooled HungarChatMessage rows and grows
 * their shared parent to fit them. The first Show call runs Init, which takes the existing child
 * rows as the pool, records the parent's height and turns the serialized colors into "#RRGGBB"
 * strings for the rows. Rows are reused by index, cloned from the first row when the list is
 * longer than the pool, and hidden when it is shorter. OnScroll passes a visibility window to each
 * row the last Show used, so Show must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HungarChatMessageController : MonoBehaviour
{
    [SerializeField]
    private Color timeColor;
    [SerializeField]
    private Color nameColor;
    [SerializeField]
    private Color playerNameColor;
    [SerializeField]
    private Color textColor;
    [SerializeField]
    private Color clanColor;
    [SerializeField]
    private Color systemNameColor;

    /// <summary>
    /// Hex forms of the serialized colors, filled once in Init and passed to rows as strings.
    /// </summary>
    private string timeColorHex;
    private string nameColorHex;
    private string playerNameColorHex;
    private string textColorHex;
    private string clanColorHex;
    private string systemNameColorHex;

    /// <summary>
    /// Pool of rows, where index i shows message i of the latest Show call and only the first
    /// messagesCount rows are in use.
    /// </summary>
    private List<HungarChatMessage> messagesObjects = new List<HungarChatMessage>();
    private RectTransform messagesParentTransform;
    private int messagesCount;
    /// <summary>
    /// Height of the rows' parent as read in Init, before Show resizes that parent.
    /// </summary>
    private float viewportHeight;
    private bool initialized;

    private void Init()
    {
        HungarChatMessage[] mess = GetComponentsInChildren<HungarChatMessage>();
        if (mess != null && mess.Length > 0)
            for (int i = 0; i < mess.Length; i++)
                messagesObjects.Add(mess[i]);
        // Init needs at least one child row, because the first row's parent becomes the content
        // container and also receives every clone.
        messagesParentTransform = messagesObjects[0].transform.parent.GetComponent<RectTransform>();
        viewportHeight = messagesParentTransform.GetComponent<RectTransform>().sizeDelta.y;

        // ToHtmlStringRGB drops alpha, so a color of (1, 0.5, 0, any alpha) becomes "#FF8000".
        timeColorHex = "#" + ColorUtility.ToHtmlStringRGB(timeColor);
        nameColorHex = "#" + ColorUtility.ToHtmlStringRGB(nameColor);
        playerNameColorHex = "#" + ColorUtility.ToHtmlStringRGB(playerNameColor);
        textColorHex = "#" + ColorUtility.ToHtmlStringRGB(textColor);
        clanColorHex = "#" + ColorUtility.ToHtmlStringRGB(clanColor);
        systemNameColorHex = "#" + ColorUtility.ToHtmlStringRGB(systemNameColor);
        initialized = true;
    }

    private string GetNameColor(HungarChatData.ChatMessage message)
    {
        switch (message.Type)
        {
            case HungarChatData.MessageType.Player:
                return playerNameColorHex;
            case HungarChatData.MessageType.Clan:
                return clanColorHex;
            case HungarChatData.MessageType.System:
                return systemNameColorHex;
            case HungarChatData.MessageType.General:
            default:
                return nameColorHex;
        }
    }

    public void Show(List<HungarChatData.ChatMessage> messages)
    {
        if (!initialized)
            Init();
        
        // Rows stack from an offset of 10; with heights 30 and 40 they sit at 10 and 40, and the
        // content height ends at 80.
        float currentPositionY = 10f;
        for (int i = 0; i < messages.Count; i++)
        {
            HungarChatMessage message = GetMessageObject(i);
            // A row whose message is unchanged is not re-rendered, but its height still advances
            // the running position.
            if (message.Message != messages[i])
                message.Show(messages[i], timeColorHex, GetNameColor(messages[i]), textColorHex, currentPositionY);
            currentPositionY += message.Height;
        }
        // Surplus rows are hidden, not destroyed, so a longer list later reuses them.
        for (int i = messages.Count; i < messagesObjects.Count; i++)
            messagesObjects[i].Hide();

        messagesCount = messages.Count;
        messagesParentTransform.sizeDelta = new Vector2(messagesParentTransform.sizeDelta.x, currentPositionY);    
    }

    public void OnScroll(Vector2 scrollPosition)
    {
        // The window extends one viewport height plus 100 beyond each side of the visible area;
        // with content 1000, viewport 300 and scroll y 0.5, top is -900 and bottom is -100.
        float topBound = -messagesParentTransform.sizeDelta.y * (1 - scrollPosition.y) - viewportHeight - 100f;
        float bottomBound = topBound + viewportHeight * 2 + 200;
        for (int i = 0; i < messagesCount; i++)
            messagesObjects[i].OnScroll(topBound, bottomBound);
    }

    /// <summary>
    /// Show asks for indices in ascending order, so each clone is appended at exactly the requested
    /// index, under the first row's parent.
    /// </summary>
    private HungarChatMessage GetMessageObject(int index)
    {
        if (messagesObjects.Count > index)
            return messagesObjects[index];
        var otherMessage = Instantiate(messagesObjects[0], messagesObjects[0].transform.parent);
        messagesObjects.Add(otherMessage);
        return otherMessage;
    }
}

/*
 * Holds the common and clan chat histories in memory and merges database replies into them. Each
 * handler parses reply rows into ChatMessage objects, appends them, sorts the list by id, and
 * trims the oldest entries down to 1000. It then records the highest id for the next query and
 * raises that list's changed event with it. The lists, ids and events are static and shared by
 * every chat view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class HungarChatData
{
    /// <summary>The kinds of chat message, as ChatMessage.Type holds them.</summary>
    public static class MessageType
    {
        public const int General = 0;
        public const int Player = 1;
        public const int Clan = 2;
        public const int System = 3;
    }

    public static List<ChatMessage> CommonMessages = new List<ChatMessage>();
    /// <summary>
    /// Stays -1 until a message arrives; CheckMessages sends it as the last id seen.
    /// </summary>
    public static long LastCommonId = -1;
    public static Event<long> CommonMessagesChanged = new Event<long>();

    const int MaxMessagesCount = 1000;
    public static void GetCommonMessages(string[] columns, List<string[]> data)
    {
        List<ChatMessage> messages = GetMessages(columns, data);
        if(messages == null || messages.Count == 0)
        {
            return;
        }

        for(int i = 0; i < messages.Count; i++)
        {
            CommonMessages.Add(messages[i]);
        }

        // Any ChatMessage acts as the comparer, ordering by Id, so after sorting the last entry
        // holds the highest id.
        CommonMessages.Sort(CommonMessages[0]);

        // Removes from the front, which after the sort holds the lowest ids: with 1003 messages
        // the three oldest go.
        if (CommonMessages.Count > MaxMessagesCount)
        {
            while (CommonMessages.Count > MaxMessagesCount)
            {
                CommonMessages.RemoveAt(0);
            }
        }

        // Empty replies returned early above, so the event fires only when messages were added.
        LastCommonId = CommonMessages[CommonMessages.Count - 1].Id;
        CommonMessagesChanged.Invoke(LastCommonId);
    }
    static List<ChatMessage> GetMessages(string[] columns, List<string[]> data)
    {
        // Null or empty input yields null rather than an empty list; both callers check for null
        // and zero count.
        if (columns == null || columns.Length < 1 || data == null || data.Count < 1)
        {
            return null;
        }

        List<ChatMessage> messages = new List<ChatMessage>();
        for (int row = 0; row < data.Count; row++)
        {
            // A row whose values fail to convert is dropped, as is one without name or text, so
            // one bad row does not lose the rest.
            try
            {
                ChatMessage message = new ChatMessage(columns, data[row]);
                if (string.IsNullOrEmpty(message.Message) || string.IsNullOrEmpty(message.Name))
                {
                    continue;
                }

                messages.Add(message);
            }
            catch (Exception)
            {
                continue;
            }
        }
        return messages;
    }

    public static List<ChatMessage> ClanMessages = new List<ChatMessage>();
    public static long LastClanId = -1;
    public static Event<long> ClanMessagesChanged = new Event<long>();
    public static void GetClanMessages(string[] columns, List<string[]> data)
    {
        List<ChatMessage> messages = GetMessages(columns, data);
        if (messages == null || messages.Count == 0)
        {
            return;
        }

        for (int i = 0; i < messages.Count; i++)
        {
            ClanMessages.Add(messages[i]);
        }

        // Mirrors the common-list handling with the clan list, id and event.
        ClanMessages.Sort(ClanMessages[0]);

        if (ClanMessages.Count > MaxMessagesCount)
        {
            while (ClanMessages.Count > MaxMessagesCount)
            {
                ClanMessages.RemoveAt(0);
            }
        }

        LastClanId = ClanMessages[ClanMessages.Count - 1].Id;
        ClanMessagesChanged.Invoke(LastClanId);
    }


    /// <summary>
    /// Deriving from Comparer lets any instance sort a list of messages by Id.
    /// </summary>
    public class ChatMessage : Comparer<ChatMessage>
    {
        public long Id;
        public string Name;
        public DateTime Time;
        public string Message;
        public int Type;

        public ChatMessage(string[] columns, string[] data)
        {
            // Columns are matched by lower-cased name, so their order in the reply does not
            // matter; unknown columns are ignored and absent ones keep default values.
            for(int i = 0; i < columns.Length; i++)
            {
                switch (columns[i].ToLower())
                {
                    case "id":
                        this.Id = Convert.ToInt64(data[i]);
                        break;
                    case "name":
                        this.Name = data[i];
                        break;
                    case "sendtime":
                        // Parsed with the current culture; ToLocalTime treats a value with no time
                        // zone kind as UTC.
                        this.Time = Convert.ToDateTime(data[i]);
                        this.Time = this.Time.ToLocalTime();
                        break;
                    case "message":
                        this.Message = data[i];
                        break;
                    case "texttype":
                        this.Type = Convert.ToInt32(data[i]);
                        break;
                }
            }
        }

        public override int Compare(ChatMessage x, ChatMessage y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}

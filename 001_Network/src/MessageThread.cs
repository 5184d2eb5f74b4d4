// The game's private-message thread: its players and (once loaded) its messages, oldest first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using NetUtils = Network.NetUtils;

public class MessageThread
{
    public const ulong INVALID_ID = Message.INVALID_ID;

    private List<PlayerInfo> m_Players;
    private List<Message> m_Messages;

    public MessageThread(ulong _ID, int _ReadLimit, int _Unread, bool _Complete, List<PlayerInfo> _Players, List<Message> _Messages, DateTime _Date)
    {
        ID = _ID;
        ReadLimit = _ReadLimit;
        Unread = _Unread;
        Complete = _Complete;
        m_Players = (_Players != null) ? new List<PlayerInfo>(_Players) : new List<PlayerInfo>();
        m_Messages = (_Messages != null) ? new List<Message>(_Messages) : null;
        Date = _Date;
    }

    public ulong ID { get; set; }

    public int ReadLimit { get; private set; }

    public int Unread { get; private set; }

    // True when the whole history is loaded.
    public bool Complete { get; set; }

    // Time of the last activity.
    public DateTime Date { get; private set; }

    public List<PlayerInfo> Players
    {
        get { return m_Players; }
    }

    // Null until the thread's messages are loaded.
    public List<Message> Messages
    {
        get { return m_Messages; }
    }

    // The set of player ids: a thread is known by who talks in it.
    public HashSet<ulong> HashKey
    {
        get { return new HashSet<ulong>(m_Players.Where(p => p != null).Select(p => p.ID)); }
    }

    // The first player who is not this account; null if there is none.
    public PlayerInfo FirstContact
    {
        get { return m_Players.FirstOrDefault(p => p != null && !p.IsAccount); }
    }

    public bool HasOpponents
    {
        get { return FirstContact != null; }
    }

    public bool IsSupport
    {
        get { return m_Players.Any(p => p != null && (p.ID == PlayerInfo.SUPPORT_ID || p.ID == PlayerInfo.VIP_SUPPORT_ID)); }
    }

    // Adds a message not yet in the thread; false if it is known already or messages are not loaded.
    public bool Add(Message _Message)
    {
        if (_Message == null || m_Messages == null)
            return false;
        if (m_Messages.Any(m => m.ID == _Message.ID))
            return false;
        m_Messages.Add(_Message);
        SortMessages();
        return true;
    }

    // Adds the players of _Thread this thread lacks; true if any was added.
    public bool CombinePlayers(MessageThread _Thread)
    {
        bool t_Changed = false;
        foreach (PlayerInfo t_Player in _Thread.Players)
        {
            if (t_Player == null || m_Players.Any(p => p != null && p.ID == t_Player.ID))
                continue;
            m_Players.Add(t_Player);
            t_Changed = true;
        }
        if (t_Changed)
            AssignPlayersWithFriendManager();
        return t_Changed;
    }

    // Merges the server's copy of the messages: new ones are added, known ones take the server's
    // text and deleted flag. True if messages were loaded or added (the view must be rebuilt).
    public bool CombineMessages(MessageThread _Thread)
    {
        if (_Thread.Messages == null)
            return false;

        bool t_New = false;
        if (m_Messages == null)
        {
            m_Messages = new List<Message>();
            t_New = true;
        }
        foreach (Message t_Message in _Thread.Messages)
        {
            Message t_Known = m_Messages.FirstOrDefault(m => m.ID == t_Message.ID);
            if (t_Known != null)
            {
                t_Known.Update(t_Message);
            }
            else
            {
                m_Messages.Add(t_Message);
                t_New = true;
            }
        }
        if (_Thread.Date > Date)
            Date = _Thread.Date;
        SortMessages();
        return t_New;
    }

    // Replaces the players by the objects FriendManager (or the account) already holds.
    public void AssignPlayersWithFriendManager()
    {
        for (int i = 0; i < m_Players.Count; ++i)
        {
            if (m_Players[i] == null)
                continue;
            PlayerInfo t_Known = null;
            if (Account.instance != null && Account.instance.Info != null && Account.instance.Info.ID == m_Players[i].ID)
                t_Known = Account.instance.Info;
            else if (FriendManager.instance != null)
                t_Known = FriendManager.instance.GetFriend(m_Players[i].ID);
            if (t_Known != null)
                m_Players[i] = t_Known;
        }
    }

    private void SortMessages()
    {
        List<Message> t_Sorted = m_Messages.OrderBy(m => m.Date).ThenBy(m => m.ID).ToList();
        m_Messages.Clear();
        m_Messages.AddRange(t_Sorted);
        if (m_Messages.Count > 0 && m_Messages[m_Messages.Count - 1].Date > Date)
            Date = m_Messages[m_Messages.Count - 1].Date;
    }

    // MSGTHREAD @ID @READ_LIMIT @UNREAD @COMPLETE @DATE, PLAYERS/BDY (players), MSGS/MSG (messages; no MSGS = not loaded)
    public static MessageThread Parse(XElement _Node)
    {
        if (_Node == null)
            throw new Exception("Error in XML-response format: Node MSGTHREAD not found");

        ulong t_ID = _Node.GetULongAttr("ID");
        List<Message> t_Messages = null;
        XElement t_MessagesNode = _Node.SelectSingleElement("MSGS");
        if (t_MessagesNode != null)
        {
            t_Messages = new List<Message>();
            foreach (XElement t_Node in t_MessagesNode.SelectElements("MSG"))
            {
                Message t_Message = Message.Parse(t_Node);
                if (t_Message.ThreadID == INVALID_ID)
                    t_Message.ThreadID = t_ID;
                t_Messages.Add(t_Message);
            }
        }

        MessageThread t_Thread = new MessageThread(t_ID,
            _Node.GetIntAttr("READ_LIMIT", 0),
            _Node.GetIntAttr("UNREAD", 0),
            _Node.GetBoolAttr("COMPLETE", false),
            new List<PlayerInfo>(NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/BDY"), GameID.INVALID)),
            t_Messages,
            Message.ParseDate(_Node, "DATE"));
        if (t_Thread.m_Messages != null)
            t_Thread.SortMessages();
        return t_Thread;
    }
}

namespace Network
{
    // Commands of the packets built with packet.Add; the name is sent as the command verb.
    public enum PacketType
    {
        ADD_FRIENDS,
        BUY_ITEM,
        CHAT_ADD,
        INVITE_BUDDY,
        PLAY_NOW,
        REMOVE_BUDDY,
        REMOVE_GIFT,
        RESTORE,
        SAVE_AVATAR,
        SET_LOCATION,
        SET_NICK,
        SET_POKER_MONEY,
        SET_PUSH_TOKEN,
        TRANSFER
    }
}

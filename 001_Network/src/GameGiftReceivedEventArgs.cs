using System;
using UnityEngine;

/// <summary>
/// This event notifies about a received gift.
/// </summary>
public class GameGiftReceivedEventArgs : GameEventArgs {

    /// <summary>
    /// Constructor.
    /// </summary>
    public GameGiftReceivedEventArgs(UInt64 _TableID, String _GiftID, UInt64 _FromID, UInt64 _PlayerID) : base(_TableID) {
        // GiftID is a string while the player IDs are numbers; FromID is the sender and PlayerID
        // the receiver.
        GiftID   = _GiftID;
        FromID   = _FromID;
        PlayerID = _PlayerID;
    }

    // <summary>
    // ID of gift descriptor.
    // </summary>
    public String GiftID { get; private set; }

    /// <summary>
    /// ID of the player, which gifted the player with ID PlayerID.
    /// </summary>
    public UInt64 FromID { get; private set; }

    /// <summary>
    /// ID of the player, which received the gift.
    /// </summary>
    public UInt64 PlayerID { get; private set; }

    /// <summary>
    /// Invokes the subscribed on this event handlers.
    /// </summary>
    public override void Invoke() {
        EventSink.InvokeGameGiftReceived(this);
    }
}

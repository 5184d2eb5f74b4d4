/*
 * Contract for sending friend invites with a redeem code, plus button styling, label and optional
 * limit.
 */
using System.Collections.Generic;
using Promises;

public interface IFriendsInviter
{
    Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);
    UIStyle InviteFriendsIcon { get; }
    UIStyle InviteFriendsStyle { get; }
    string InviteFriendsLabel { get; }
    int? InviteLimit { get; }
}

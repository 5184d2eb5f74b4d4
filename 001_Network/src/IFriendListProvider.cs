/*
 * Extends the invite contract with a deferred fetch of the friend list.
 */
using System.Collections.Generic;
using Promises;

public interface IFriendListProvider : IFriendsInviter
{
    Deferred<List<SocialFriend>> GetFriends();
}

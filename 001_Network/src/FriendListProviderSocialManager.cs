/*
 * Base class for social networks that can list and invite friends. Subclasses supply GetFriends,
 * the invite call and the invite UI; this class builds filtered friend lists on top of GetFriends.
 * GetFriendsWithoutApp runs after GetFriendsNotEmpty, so an empty list fails with the no-friends
 * message before the installed-app filter is applied.
 */
using UnityEngine;
using System.Collections.Generic;
using AltLinq;
using Network;
using Network.Packets;
using Promises;

public abstract class FriendListProviderSocialManager : SocialManager, IFriendsInviter, IFriendListProvider {

    public virtual int ? InviteLimit { 
        get { return null; }
    }

    public virtual bool CanGetFriends {
        get { return true; }
    }

    public abstract Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);

    public abstract UIStyle InviteFriendsIcon { get; }

    public abstract UIStyle InviteFriendsStyle { get; }

    public abstract string InviteFriendsLabel { get; }

    #region Social Interface

    public abstract Deferred<List<SocialFriend> > GetFriends();

    public Deferred<List<SocialFriend>> GetFriendsNotEmpty() {
        List<SocialFriend> friends = null;
        // The list is captured by OnSuccess and checked in Then, so zero friends fails with the
        // no-friends message that names SocialName.
        return GetFriends().OnSuccess((a) => friends = a).Then<List<SocialFriend>>((a) => {
            var deferred = new Deferred<List<SocialFriend> >();
            if (friends.Any()) {
                deferred.Success(friends);
            } else {
                deferred.Fail(Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS_NO_FRIENDS"), SocialName));
            }
            return deferred;
        });
    }

    public Deferred<List<SocialFriend>> GetFriendsWithoutApp() {
        List<SocialFriend> friends = null;
        return GetFriendsNotEmpty().OnSuccess((a) => friends = a).Then<List<SocialFriend>>((a) => {
            var deferred = new Deferred<List<SocialFriend> >();

            // If all friends have the app, for example three friends all marked InstalledApp, the
            // promise fails with the message naming the network and the game title.
            friends = friends.Where(f => !f.InstalledApp).ToList();
            if (friends.Any()) {
                deferred.Success(friends);
            } else {
                deferred.Fail(Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS_INVITE_INSTALLED"),
                    SocialName, AppConfig.LOCALIZED_TITLE_NAME));
            }
            return deferred;
        });
    }

    public abstract Promise DoInit();

    /// <summary>
    /// By default no invite cache is kept: every friend reads as not invited, and adding one stores
    /// nothing.
    /// </summary>
    public virtual void LoadInvitedFriendsCache() { }

    public virtual bool FriendIsInvited(SocialFriend _Friend) {
        return false;
    }

    public virtual void AddInvitedFriendToCache(SocialFriend _Friend) { }

    #endregion
}

/*
 * Holds one Facebook friend's first name, last name and id on top of the base friend data. Its
 * short name is "First Last", but when that is longer than 30 characters it falls back to the
 * first name, cut to 30 characters.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookSocialFriend : SocialFriend
{
	public FacebookSocialFriend(string _Name, string _FirstName, string _LastName, string _Id, string _PictureUrl, bool _InstalledApp = false) 
		: base(_Name, _PictureUrl, _InstalledApp) {
			FirstName = _FirstName;
			LastName = _LastName;
			Id = _Id;
	}

    public readonly string FirstName;
    public readonly string LastName;
	public readonly string Id;

    public override string ShortName {
        get {
			string res = string.Format("{0} {1}", FirstName, LastName).Trim();
            if (res.Length > 30) {
                res = FirstName.Length <= 30 ? FirstName : FirstName.Remove(30);
            }
            return res;
        }
    }
}

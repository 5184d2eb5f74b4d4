/*
 * Static entry point for inviting friends. The IsSupport properties report which invite channels
 * are available. LoadInviteInfo fetches the server's invite programs, keeps only the entries
 * InviteInfo.IsSupport accepts, and reports them through a success or failure callback. The
 * InviteBy* methods send a redeem value over SMS, email or the current social network. The
 * parameterless InviteBySocial chains these steps: it shows a processing indicator, loads the
 * programs, picks one, and invites with its redeem value.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Promises;

public class InviteManager : AbstractManager
{
	public static InviteManager instance;

	static InviteManager()
	{
		AbstractManager.initialize(typeof(InviteManager));
	}

	void Awake()
	{
		instance = this;
	}

	public static bool IsSupport
	{
		// IsEmailAvailable is constant true, so this is always true.
		get { return IsSMSAvailable || IsEmailAvailable || IsSocialAbailable; }
	}

	public static bool IsSMSAvailable
	{
		get { return SmsProviderPlugin.IsSMSComposerAvailable(); }
	}

	public static bool IsEmailAvailable
	{
		get { return true; }
	}

	public static bool IsSocialAbailable
	{
		// Social invites depend only on whether the active social manager implements
		// IFriendsInviter.
		get { return SocialManager.Instance is IFriendsInviter; }
	}

	public static void LoadInviteInfo(Action<List<InviteInfo>> _Success, Action _Failed)
	{
		// Without account info no request is sent and the failure callback runs at once.
		if (Account.instance.Info == null)
		{
			if (_Failed != null) { _Failed(); }
			return;
		}

		// The final false is the ignore-proxy flag, so HttpManager may retry this request through
		// its proxy.
		HttpManager.GET("invite programs list",
			RemoteConfig.DomainName + "/poker/automation/invite_info.php?json=1&" + Utility.GetRequestParams(false),
			delegate(WWW www)
			{
				Utility.DebugWWWResponse(www, "Invite programs");
				List<InviteInfo> invite_list = new List<InviteInfo>();

				// On an HTTP error the list stays empty and not null, so the success callback gets
				// an empty list.
				if (string.IsNullOrEmpty(www.error))
				{
					try
					{
						// A missing or non-list "result" also yields an empty list. Any other
						// parse problem, such as a missing key or a wrong type, throws, and the
						// whole list is discarded.
						List<object> list = (((IDictionary)MiniJSON.Deserialize(www.text))["result"]) as List<object>;
						if (list != null)
						{
							for (int i = 0; i < list.Count; i++)
							{
								IDictionary<string, object> dict = list[i] as IDictionary<string, object>;

								// Lower-cased before the support check, so the server's casing
								// doesn't matter.
								string name = ((string)dict["name"]).ToLowerInvariant();
								string descr = ((string)dict["desc"]);
								// "max" may be any number, and it is truncated: 5.0 gives 5.
								// "progress" must be a string holding an integer.
								int max = (int)Convert.ToDouble(dict["max"]);
								int progress = int.Parse((string)dict["progress"]);
								string def_text = (string)dict["text"];
								string redeem = (string)dict["redeem"];

								if (InviteInfo.IsSupport(name))
								{
									invite_list.Add(new InviteInfo() { Name = name, Descr = descr, DefText = def_text, Max = max, Progress = progress, Redeem = redeem });
								}
							}
						}
					}
					catch (Exception ex)
					{
						Print.LogError(ex.ToString());
						// A null list is what routes control to the failure callback below.
						invite_list = null;
					}
				}

				if (invite_list != null)
				{
					if (_Success != null) { _Success(invite_list); }
				}
				else
				{
					if (_Failed != null) { _Failed(); }
				}
			},
			false
		);
	}

	public static void InviteBySMS(string _Redeem)
	{
		string sms_text = Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_SMS_TEXT"), _Redeem, AppConfig.LOCALIZED_TITLE_NAME);
		SmsProviderPlugin.ShowSMSComposer(sms_text);
	}

	public static void InviteByEMail(string _Redeem)
	{
		string email_title = Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_EMAIL_TITLE"), AppConfig.LOCALIZED_TITLE_NAME);
		string email_text = Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_EMAIL_TEXT"), _Redeem);

		EtceteraAndroid.showEmailComposer(string.Empty, email_title, email_text, false, Utility.PrepareImageForEMailInvite());
	}

	public static void InviteBySocial(string _Redeem)
	{
		IFriendsInviter inviter = SocialManager.Instance as IFriendsInviter;

		if (inviter != null)
		{
			// Friend-list providers get a dialog for picking friends; other inviters are asked to
			// send invites directly.
			if (inviter is FriendListProviderSocialManager)
			{
				UIDialogFriendListInvite.Instantiate(_Redeem, inviter as FriendListProviderSocialManager);
			}
			else
			{
				UIProcessing.Instantiate();
				Promise promise = inviter.InviteFriends(_Redeem, null);

				promise.OnSuccess(delegate
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, SocialManager.Instance.SocialName, Language.Get("FRIENDS_DIALOG_GAME_INVITE_SUCCESS"), true, UIDialog.BehaviourType.HideIfHidden, true);
				});

				promise.OnFail(delegate
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Utility.StringFormat(Language.Get("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK"), SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden, false);
					StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK");
				});

				// Runs after success or failure, so the indicator shown above is always taken
				// down.
				promise.OnResolved(delegate
				{
					UIProcessing.DestroyInstance();
				});
			}
		}
	}

	public static void InviteBySocial()
	{
		UIProcessing.Instantiate();

		LoadInviteInfo(delegate(List<InviteInfo> _Info)
		{
			UIProcessing.DestroyInstance();

			// Defaults to the first program, then prefers the first one still unfinished. For
			// example, with [A 3/3, B 1/5] it picks B; with [A 3/3] it picks A; with an empty list
			// it gets null and shows the error dialog.
			InviteInfo info = (_Info.Count > 0) ? _Info[0] : null;

			foreach (InviteInfo i in _Info)
			{
				if (i.Progress < i.Max)
				{
					info = i;
					break;
				}
			}

			if (info != null)
			{
				InviteBySocial(info.Redeem);
			}
			else
			{
				UIDialogText.Instantiate("InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("ERROR_SOCIAL_INVITE");
			}

		}, delegate()
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate("InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
			StatisticManager.LogErrorMessage("ERROR_SOCIAL_INVITE");
		});
	}
}

/*
 * Builds a WWWForm for each complaint kind or support request, adds the account, app and device
 * fields from CreateForm, and posts it through Send. The four complaint methods differ only in the
 * kind string they pass to SendComplaint. Send lets one post run at a time and shows a busy
 * overlay while it runs. On success it shows a dialog and calls _Done; on failure it logs and
 * shows an error dialog without calling _Done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Sends complaints about a player and support requests to the support site as the same form the
// screenshot upload uses; a failed send is shown to the user and nothing is closed.
public class ComplaintSender : MonoBehaviour
{
	private const string COMPLAINT_AVATAR = "avatar";
	private const string COMPLAINT_STATUS = "status";
	private const string COMPLAINT_BEHAVE = "behave";
	private const string COMPLAINT_TRADING = "trading";

	/// <summary>
	/// Set by Send until the reply arrives; while it is set, any further send is dropped.
	/// </summary>
	private bool m_Sending;

	private static string FormUrl
	{
		get { return "http://" + AppConfig.SUPPORT_DOMAIN_NAME + "/client/form"; }
	}

	public void SendAvatarComplaint(string _PlayerID, string _Avatar, Action _Done)
	{
		SendComplaint(COMPLAINT_AVATAR, _PlayerID, _Avatar, _Done);
	}

	public void SendStatusComplaint(string _PlayerID, string _Status, Action _Done)
	{
		SendComplaint(COMPLAINT_STATUS, _PlayerID, _Status, _Done);
	}

	public void SendBehaveComplaint(string _PlayerID, string _Content, Action _Done)
	{
		SendComplaint(COMPLAINT_BEHAVE, _PlayerID, _Content, _Done);
	}

	public void SendTradingComplaint(string _PlayerID, string _Content, Action _Done)
	{
		SendComplaint(COMPLAINT_TRADING, _PlayerID, _Content, _Done);
	}

	// A support question: its key, the user's text and attached pictures (name -> file path).
	public void SendSupportRequest(string _Key, string _Text, Dictionary<string, string> _Attaches, Action _Done)
	{
		WWWForm form = CreateForm();
		form.AddField("question", _Key);
		form.AddField("comment", _Text ?? string.Empty);
		if (_Attaches != null)
		{
			int index = 0;
			foreach (KeyValuePair<string, string> attach in _Attaches)
			{
				// Pictures that fail to load are skipped and do not use up a field name.
				byte[] bytes = Utility.LoadImageFromFile(attach.Value, 1048576);
				// The first picture goes in as screenshot, the next as screenshot2, then
				// screenshot3, because index++ == 0 is true only for the first.
				if (bytes != null)
					form.AddBinaryData("screenshot" + (index++ == 0 ? string.Empty : index.ToString()), bytes, Path.GetFileName(attach.Value), "image/jpeg");
			}
		}
		Send("support request", form, _Done);
	}

	private void SendComplaint(string _Kind, string _PlayerID, string _Content, Action _Done)
	{
		WWWForm form = CreateForm();
		form.AddField("complaint", _Kind);
		form.AddField("player_id", _PlayerID);
		// Empty content is left out of the form rather than sent as an empty field.
		if (!string.IsNullOrEmpty(_Content))
			form.AddField("content", _Content);
		Send("complaint " + _Kind, form, _Done);
	}

	private static WWWForm CreateForm()
	{
		WWWForm form = new WWWForm();
		// A missing auth token is sent as an empty field.
		form.AddField("token", Account.instance.AuthToken ?? string.Empty);
		form.AddField("account_id", Account.instance.ID.ToString());
		form.AddField("project", HWUtils.getBundleDisplayName());
		form.AddField("app_version", HWUtils.getBundleVersion());
		form.AddField("os_version", WWW.EscapeURL(HWUtils.getOSVersion()));
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("language", Language.Current);
		form.AddField("bundle_id", HWUtils.getBundleIdentifier());
		return form;
	}

	// One send at a time; the busy overlay covers it.
	private void Send(string _LogName, WWWForm _Form, Action _Done)
	{
		// A call made while a post is running returns at once, without posting and without calling
		// _Done.
		if (m_Sending)
			return;
		m_Sending = true;
		UIProcessing.Instantiate();
		HttpManager.POST(_LogName, FormUrl, _Form, (WWW _WWW) =>
		{
			m_Sending = false;
			UIProcessing.DestroyInstance();
			// An empty error string counts as success.
			if (string.IsNullOrEmpty(_WWW.error))
			{
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_SUCCESS_DIALOG_TITLE"), Language.Get("SUPPORT_REQUEST_SENT"), true, UIDialog.BehaviourType.HideIfHidden, true);
				if (_Done != null)
					_Done();
			}
			else
			{
				Print.LogError(_LogName + ": " + _WWW.error);
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_FAILURE_DIALOG_TITLE"), Language.Get("SUPPORT_REQUEST_FAILED"), true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("SUPPORT_REQUEST_FAILED");
			}
		});
	}
}

using System;
using System.Collections;
using Network.Packets;

/// <summary>
/// The poker table the "Table" scene holds. Init observes the desk and builds the table from the
/// state the server sends; the game then runs on the events PokerEventBased handles.
/// </summary>
public class PokerTable : PokerEventBased
{
	public override IEnumerator Init(Session _Info, Action<float> _LoadProgressUpdate)
	{
		bool answered = false;
		PokerTableState state = null;
		string error = null;
		GameClient.instance.Send(new ObservePokerTable(_Info.Table.ID, _State => { state = _State; answered = true; }, _Error => { error = _Error; answered = true; }));
		while (!answered)
			yield return null;
		_LoadProgressUpdate(0.5f);

		if (state == null)
		{
			Print.LogError("Can't observe table " + _Info.Table.ID + ": " + error);
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), string.IsNullOrEmpty(error) ? Language.Get("ERROR_INVALID_RESPONSE_FORMAT") : error);
			if (MultiviewManager.instance.GetViewInSlot(Slot) == this)
				MultiviewManager.instance.DetachViewFromSlot(Slot);
			if (_Info.Return != null)
				_Info.Return();
			yield break;
		}

		Initialize(_Info, state, true);
		_LoadProgressUpdate(1f);
	}

	// The seated player's action bar, then the table's own controls: the open table menu lies over the bar and takes its taps.
	protected override void CreateControls()
	{
		GUIControlBarPoker.Create(this);
		base.CreateControls();
	}
}

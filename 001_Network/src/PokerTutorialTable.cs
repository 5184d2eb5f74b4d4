using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using UnityEngine;

using NetUtils = Network.NetUtils;

/// <summary>
/// The offline poker tutorial: the hostess plays one hand with a novice, with a tip at each step. The hand is a
/// script of desk frames (Resources/Tutorial/Poker.xml) fed through the parser and handlers a live table uses, so
/// seats, cards, pot and winner show as in a real game; nothing is sent to the server. The other seats are
/// tutorial seats; the player's own is the usual manual seat, which shows the player's cards.
/// </summary>
public class PokerTutorialTable : PokerEventBased
{
	private const string SCRIPT = "Tutorial/Poker";

	private List<XElement> m_Steps;
	private int m_Step = -1;
	private GUIPokerTutorialBalloon m_Balloon;

	public override bool IsTutorial { get { return true; } }

	/// <summary>
	/// Opens the tutorial in place of the menus; _Done runs when the player has finished or skipped it.
	/// </summary>
	public static void Play(Action _Done)
	{
		PokerTutorialTable table = MenuUtils.CreateAndAttachView<PokerTutorialTable>(MultiviewSlot.TopLeft);
		table.StartCoroutine(table.Init(new Session(new TableInfo(), false, false, false, _Done), _Progress => { }));
	}

	public override IEnumerator Init(Session _Info, Action<float> _LoadProgressUpdate)
	{
		string text = (Resources.Load(SCRIPT) as TextAsset).text
			.Replace("{ID}", Account.instance.ID.ToString())
			.Replace("{NICK}", SecurityElement.Escape(Account.instance.Info.Nick));
		XElement script = XElement.Parse(text);
		m_Steps = script.Elements("STEP").ToList();

		PlayerAdded += RegisterTutorialSeat;
		Initialize(_Info, new PokerTableState(script, 0), false);

		m_Balloon = GUIPokerTutorialBalloon.Instantiate(this, Finish, Next, true);
		m_Balloon.Rect = new Rect(RectInLCS.center.x - GUIPokerTutorialBalloon.DEFAULT_WIDTH / 2f, RectInLCS.yMax - GUIPokerTutorialBalloon.DEFAULT_HEIGHT - 20f,
			GUIPokerTutorialBalloon.DEFAULT_WIDTH, GUIPokerTutorialBalloon.DEFAULT_HEIGHT);
		Next();
		_LoadProgressUpdate(1f);
		yield break;
	}

	protected override PlayerPoker CreatePlayer(PokerPlayerInfo _Info)
	{
		return _Info.IsAccount ? base.CreatePlayer(_Info) : Utility.CreateObject<PlayerTutorialPoker>(transform, "PlayerTutorial");
	}

	// Tutorial seats do not register their views themselves.
	private void RegisterTutorialSeat(PlayerBase _Player)
	{
		if (_Player is PlayerTutorialPoker)
			PlayersAnimator.RegisterPlayer((PlayerPoker)_Player, true);
	}

	// Plays the next step's frames and shows its tip; past the last step the tutorial ends.
	private void Next()
	{
		if (++m_Step >= m_Steps.Count)
		{
			Finish();
			return;
		}

		foreach (XElement frame in m_Steps[m_Step].Elements("P"))
		{
			Action events = NetUtils.ProcessDesk(0, new XDocument(new XElement("R", new XElement("R", new XAttribute("DESKID", 0)), frame)));
			if (events != null)
				events();
		}
		EventBuffer.Process();

		m_Balloon.SetTipText(Utility.StringFormat(Language.Get(m_Steps[m_Step].Attribute("TIP").Value), Language.Get(AppConfig.TUTORIAL_NAME)));
		// Only the first tip can be backed out of, which skips the tutorial.
		m_Balloon.SetBackButtonVisibility(m_Step == 0);
		if (m_Step == m_Steps.Count - 1)
			m_Balloon.SetNextButtonCustomText(Language.Get("MULT_TUTORIAL_BALLOON_DONE"));
	}

	private void Finish()
	{
		Account.instance.PokerNovice = false;
		MultiviewManager.instance.DetachViewFromSlot(Slot);
		if (Session.Return != null)
			Session.Return();
	}
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The glowing frame (and optional caption) a table shows around the seat of a hand's winner. One
/// per table: starting it on another seat ends it on the previous one.
/// </summary>
public class GUIWinnerFrame : UINode
{
	private const float DEFAULT_SHOW_TIME = 3.0f;
	private const float FADE_TIME = 0.5f;

	private UINode m_Frame;
	private Action m_OnEnd;

	public GUIPlayerView Player { get; private set; }

	public static GUIWinnerFrame Instantiate(Table _Table)
	{
		GUIWinnerFrame frame = UITools.CreateObject<GUIWinnerFrame>(_Table, "WinnerFrame");
		frame.Create(new Rect(0, 0, 0, 0));
		return frame;
	}

	// Frames _View's winner node for _ShowTime seconds (a default when negative); _OnEnd runs when
	// the frame goes, whichever way.
	public void StartAnimation(GUIPlayerView _View, UINode _Frame, Action _OnEnd, string _Text, float _ShowTime)
	{
		EndAnimation();
		Player = _View;
		m_OnEnd = _OnEnd;
		if (ExtensionUINode.IsNULL(_Frame))
			return;

		m_Frame = UINode.Create(_Frame, "winner_frame", _Frame.RectInLCS, false);
		UIImage.Create(m_Frame, "glow", m_Frame.RectInLCS, UIRender.GetStyle("game_winner_frame"));
		if (!string.IsNullOrEmpty(_Text))
			UILabel.Create(m_Frame, "caption", new Rect(0, m_Frame.RectInLCS.height, m_Frame.RectInLCS.width, 24f), _Text, UIRender.GetStyle("game_winner_text"));
		StartCoroutine(ShowCoroutine(_ShowTime < 0 ? DEFAULT_SHOW_TIME : _ShowTime));
	}

	public void EndAnimation()
	{
		StopAllCoroutines();
		if (ExtensionUINode.IsNotNULL(m_Frame))
			m_Frame.Remove();
		m_Frame = null;
		Player = null;
		Action onEnd = m_OnEnd;
		m_OnEnd = null;
		if (onEnd != null)
			onEnd();
	}

	public void EndAnimationWithFade()
	{
		if (ExtensionUINode.IsNULL(m_Frame))
		{
			EndAnimation();
			return;
		}
		StopAllCoroutines();
		StartCoroutine(FadeCoroutine());
	}

	private IEnumerator ShowCoroutine(float _ShowTime)
	{
		yield return new WaitForSeconds(_ShowTime);
		yield return StartCoroutine(FadeCoroutine());
	}

	private IEnumerator FadeCoroutine()
	{
		for (float time = 0; time < FADE_TIME && ExtensionUINode.IsNotNULL(m_Frame); time += Time.deltaTime)
		{
			m_Frame.SetAlpha(1.0f - time / FADE_TIME);
			yield return null;
		}
		EndAnimation();
	}
}

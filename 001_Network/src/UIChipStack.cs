using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A small pile of chip images (at most the given number) that can fly to a point, e.g. the pot
/// going to the winner. The chips live in one node whose transform is moved.
/// </summary>
public class UIChipStack : UINode
{
	private const float CHIP_SIZE = 32f;
	private const float CHIP_STEP = 3f;

	private int m_MaxChips;
	private UINode m_Chips;

	public static UIChipStack Create(UINode _Group, Rect _Rect, int _MaxChips)
	{
		UIChipStack stack = UITools.CreateObject<UIChipStack>(_Group, "ChipStack");
		stack.Create(_Rect);
		stack.m_MaxChips = _MaxChips;
		stack.m_Chips = UINode.Create(stack, "Chips", new Rect(0f, 0f, 0f, 0f), false);
		stack.IgnoreEvents = true;
		stack.gameObject.SetActive(false);
		return stack;
	}

	public Transform ChipTransform
	{
		get { return m_Chips.transform; }
	}

	/// <summary>
	/// One chip per style, bottom up, each a little higher than the one below.
	/// </summary>
	public void CreateChips(List<string> _ChipStyles)
	{
		DeleteChips();
		int count = Mathf.Min(_ChipStyles.Count, m_MaxChips);
		for (int i = 0; i < count; i++)
		{
			UIImage.Create(m_Chips, "chip_" + i, new Rect(-CHIP_SIZE * 0.5f, -CHIP_SIZE * 0.5f - i * CHIP_STEP, CHIP_SIZE, CHIP_SIZE), UIRender.GetStyle(_ChipStyles[i]));
		}
	}

	public void DeleteChips()
	{
		StopAllCoroutines();
		m_Chips.RemoveAllNodes();
		m_Chips.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// After _Delay seconds the chips glide from _From to _To (the chip node's local positions) in
	/// _Duration seconds; then the stack is hidden and the chips removed, as asked.
	/// </summary>
	public void MoveChips(Vector3 _From, Vector3 _To, float _Delay, float _Duration, bool _HideAtEnd, bool _DeleteAtEnd)
	{
		StopAllCoroutines();
		StartCoroutine(MoveChipsCoroutine(_From, _To, _Delay, _Duration, _HideAtEnd, _DeleteAtEnd));
	}

	private IEnumerator MoveChipsCoroutine(Vector3 _From, Vector3 _To, float _Delay, float _Duration, bool _HideAtEnd, bool _DeleteAtEnd)
	{
		m_Chips.transform.localPosition = _From;
		if (_Delay > 0f)
			yield return new WaitForSeconds(_Delay);

		float time = 0f;
		while (time < _Duration)
		{
			m_Chips.transform.localPosition = Vector3.Lerp(_From, _To, time / _Duration);
			yield return null;
			time += Time.deltaTime;
		}
		m_Chips.transform.localPosition = _To;

		if (_DeleteAtEnd)
		{
			m_Chips.RemoveAllNodes();
			m_Chips.transform.localPosition = Vector3.zero;
		}
		if (_HideAtEnd)
			gameObject.SetActive(false);
	}
}

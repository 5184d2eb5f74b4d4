/*
 * Base for collapsible profile sections: a title toggle of fixed height above a content node that
 * subclasses fill in UpdateSection. Toggling redraws the content, and changing EnableSection
 * collapses the section and shows or hides it entirely.
 */
using UnityEngine;

public abstract class UIPlayerSection : UINode
{
	protected const float TITLE_HEIGHT = 55;

	protected PlayerInfo Player { get; private set; }
	protected UIToggle Toggle { get; set; }
	protected UINode Group { get; private set; }
	protected abstract string SectionName { get; }
	protected bool EnableSection
	{
		get { return m_EnableSection; }
		set
		{
			// Returning early when nothing changed means the per-frame assignments in subclasses
			// do not trigger redraws.
			if (m_EnableSection == value)
				return;

			m_EnableSection = value;

			UpdateVisibility(false);
		}
	}
	private bool m_EnableSection = true;

	public void Create(Rect _Rect, PlayerInfo _Player)
	{
		Create(_Rect);
		Player = _Player;
		// m_EnableSection already starts true, so this assignment does not call UpdateVisibility.
		EnableSection = true;

		// section caption toggle
		Toggle = UIToggle.Create(
			this,
			"section_toggle",
			new Rect(0, 0, RectInLCS.width, 52),
			false,
			SectionName,
			UIRender.GetStyle("menu_page_button"),
			(bool _Value) =>
			{
				UpdateSection(false);
			},
			UIButtonHoverModificator.DarkeningEffect
		);

		// view node
		Group = Create(this, "section_view", new Rect(0, TITLE_HEIGHT, RectInLCS.width, 0), false);
		Group.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// The collapsed height is just the title. The content node sits below it, at TITLE_HEIGHT.
		RectInLCS = new Rect(0, 0, RectInLCS.width, TITLE_HEIGHT);
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		// Close toggles on disable
		UpdateVisibility(true);
	}

	protected abstract void UpdateSection(bool _Instant);
	/// <summary>
	/// Finds the nearest UIDraggable ancestor and scrolls it to this section; it stops at the first
	/// one found.
	/// </summary>
	protected void MoveParentIterator(bool _Instant)
	{
		for (UINode Parent = this.Parent; IsNotNULL(Parent); Parent = Parent.Parent)
		{
			UIDraggable Scroll = Parent as UIDraggable;
			if (IsNotNULL(Scroll))
			{
				Scroll.MoveTo(this, _Instant);
				break;
			}
		}
	}


	protected virtual void UpdateVisibility(bool _Instant)
	{
		if (IsNotNULL(Toggle) && IsNotNULL(Group))
		{
			Toggle.Toggled = false;
			UpdateSection(_Instant);
			Toggle.gameObject.SetActive(EnableSection);
			Group.gameObject.SetActive(EnableSection);
			// A disabled section collapses to zero height so that following siblings close the
			// gap.
			RectInLCS = new Rect(0, 0, RectInLCS.width, EnableSection ? TITLE_HEIGHT : 0);
		}
	}
}

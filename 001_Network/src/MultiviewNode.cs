using UnityEngine;

/// <summary>
/// Base of every page MultiviewManager shows in a slot (menus, tables). The manager attaches a
/// page to a slot's group, enables and disables it as the visible view changes, and detaches it.
/// </summary>
public class MultiviewNode : UINode
{
	private MultiviewSlot m_Slot = MultiviewSlot.All;
	private bool m_ViewEnabled;

	/// <summary>
	/// The page's object name ("[slot] type" as MenuUtils names it).
	/// </summary>
	public string Name
	{
		get { return name; }
	}

	public MultiviewSlot Slot
	{
		get { return m_Slot; }
	}

	public bool ViewEnabled
	{
		get { return m_ViewEnabled; }
	}

	/// <summary>
	/// Puts the page in the slot, under the slot's group node when there is one.
	/// </summary>
	public virtual void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		m_Slot = _Slot;
		if (ExtensionUINode.IsNotNULL(_Group))
			_Group.LinkChild(this);
	}

	/// <summary>
	/// Takes the page out of its slot; it is disabled first if it was shown.
	/// </summary>
	public virtual void OnDetachView()
	{
		EnableView(false);
		UINode parent = Parent;
		if (ExtensionUINode.IsNotNULL(parent))
			parent.UnlinkChild(this);
	}

	/// <summary>
	/// Called by the manager when the page becomes (or stops being) a visible view.
	/// </summary>
	public void EnableView(bool _Enable)
	{
		if (m_ViewEnabled == _Enable)
			return;
		m_ViewEnabled = _Enable;
		if (_Enable)
			OnEnableView();
		else
			OnDisableView();
	}

	protected virtual void OnEnableView() { }

	protected virtual void OnDisableView() { }
}

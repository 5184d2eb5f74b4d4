/*
 * Base for finder views; it keeps the list passed at creation for subclasses.
 */
using UnityEngine;

public abstract class UIFinderView : UINode 
{	
	protected UIObjectsList m_List;
	
	protected UIFinderView() {}

	protected virtual void Create(Rect _Rect, UIObjectsList _List)
	{
		Create(_Rect);

		m_List = _List;
	}
}

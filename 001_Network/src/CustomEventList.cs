using System;
using System.Collections.Generic;

// An event whose handlers are called one by one: a handler that throws is logged and the rest
// still run, and handlers may subscribe or unsubscribe while the event is being raised.
public class CustomEventList
{
	private readonly List<Action> m_Handlers = new List<Action>();

	public event Action Event
	{
		add
		{
			if (value != null)
				m_Handlers.Add(value);
		}
		remove
		{
			m_Handlers.Remove(value);
		}
	}

	public void InvokeEvent()
	{
		foreach (Action handler in m_Handlers.ToArray())
		{
			try
			{
				handler();
			}
			catch (Exception e)
			{
				Print.LogException(e);
			}
		}
	}
}

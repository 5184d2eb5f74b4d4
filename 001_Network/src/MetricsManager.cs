using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

// Posts metrics events to the project's metrics host (AppConfig.METRICS_URL): the event's code in
// "event", plus the caller's data fields. Replies and failures are dropped; no host, no sending.
public class MetricsManager : AbstractManager
{
	public static MetricsManager instance;

	// Events handed over from other threads, sent by the next Update.
	private Queue<KeyValuePair<MetricsEventType, Dictionary<string, string>>> m_MainThreadEvents = new Queue<KeyValuePair<MetricsEventType, Dictionary<string, string>>>();

	static MetricsManager()
	{
		AbstractManager.initialize(typeof(MetricsManager));
	}

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		while (true)
		{
			KeyValuePair<MetricsEventType, Dictionary<string, string>> item;

			lock (m_MainThreadEvents)
			{
				if (m_MainThreadEvents.Count == 0)
				{
					return;
				}

				item = m_MainThreadEvents.Dequeue();
			}

			Send(item.Key, item.Value);
		}
	}

	public void Send(MetricsEventType _Type, Dictionary<string, string> _Data = null)
	{
		string url = AppConfig.METRICS_URL;

		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		WWWForm form = new WWWForm();
		form.AddField("event", (int)_Type);

		if (_Data != null)
		{
			foreach (KeyValuePair<string, string> pair in _Data)
			{
				form.AddField(pair.Key, pair.Value);
			}
		}

		StartCoroutine(SendCoroutine(new WWW(url, form)));
	}

	public void SendOnMainThread(MetricsEventType _Type, Dictionary<string, string> _Data = null)
	{
		lock (m_MainThreadEvents)
		{
			m_MainThreadEvents.Enqueue(new KeyValuePair<MetricsEventType, Dictionary<string, string>>(_Type, _Data));
		}
	}

	private IEnumerator SendCoroutine(WWW _Request)
	{
		yield return _Request;
		_Request.Dispose();
	}
}

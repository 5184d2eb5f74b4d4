/*
 * Carries the server ID for a reconnect, fixed after construction.
 */
using UnityEngine;
using System;

public class ReconnectEventArgs : EventArgs
{
		public ReconnectEventArgs (string _ServerID)
		{
				ServerID = _ServerID;
		}


		public string ServerID {
				get;
				private set;
		}
}

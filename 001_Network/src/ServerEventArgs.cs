/*
 * Base for events delivered by the server, holding the server ID, dates and submission state, and
 * deleting the event on the server. DeleteEvent sends a DeleteUserEvent packet, and OnSended
 * finishes the call, clearing the ID whether or not the delete succeeded.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class ServerEventArgs : EventArgs
{
		/// <summary>
		/// Marks an event with no server record: IsUnread is false for it by default, and
		/// DeleteEvent ignores it.
		/// </summary>
		public static ulong INVALID_ID = ulong.MaxValue;
		
		public ServerEventArgs ()
		{
				DateOfLastChange = DateTime.Now;
		}

		public ServerEventArgs (bool _Offline)
			: this (_Offline, DateTime.Now, INVALID_ID)
		{

		}

		public ServerEventArgs (bool _Offline, DateTime _Date)
			: this (_Offline, _Date, INVALID_ID)
		{

		}

		public ServerEventArgs (bool _Offline, DateTime _Date, ulong _ID)
		{
				DateOfLastChange = Date = _Date;
				ID = _ID;
				Offline = _Offline;
		}


		public DateTime Date { get; set; }

		public ulong ID { get; set; }

		[XmlIgnore]
		public DateTime DateOfLastChange { get; protected set; }

		[XmlIgnore]
		public bool Submit { get; set; }

		[XmlIgnore]
		public bool Offline { get; private set; }

		[XmlIgnore]
		public virtual ServerEventType Type {
				get {
						return ServerEventType.None;
				}
		}

	[XmlIgnore]
	public virtual bool IsUnread{
			get {
				return ID != INVALID_ID && !Submit;
				}
	}


	public virtual UINode CreateView (UINode _Group, Rect _Rect, UIContentStyle _Style)
		{
				return null;
		}

		public void DeleteEvent (Action _Sended)
		{
				if (ID == INVALID_ID) {
						return;
				}

				if (Submit) {
						return;
				}

				// Submit is set before sending so IsUnread is already false for the recount and
				// repeat calls return early.
				Submit = true;
				EventManager.instance.ComputeUnreadCount (Type);
				GameClient.instance.Send (new Network.Packets.DeleteUserEvent (ID, () => {
						OnSended (_Sended, true);
				}, (string _Error) => {
						OnSended (_Sended, false);
				})
				);
		}

		private void OnSended (Action _Sended, bool _Success)
		{
				// Success and failure both clear the ID, so a failed delete is not retried; only
				// success saves history, and failure just recounts.
				Submit = false;
				ID = INVALID_ID;
				if (_Sended != null) {
						_Sended ();
				}
				if (_Success) {
						EventManager.instance.SaveHistory (Type);
				} else {
						EventManager.instance.ComputeUnreadCount(Type);
				}
		}
}

/*
 * One chat message: text, timestamp, and the sender's nick, avatar, id.
 */
using UnityEngine;
using System;

public class ChatText : ChatEntity 
{
	public string Text;
	public DateTime Date;
	public string Nick;
	public string Avatar;
	public ulong PlayerID;
}

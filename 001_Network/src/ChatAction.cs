/*
 * Chat entry pairing a label with an Action to invoke.
 */
using UnityEngine;
using System;

public class ChatAction : ChatEntity 
{
	public string Label;
	public Action Action;
}

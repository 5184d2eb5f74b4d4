/*
 * Empty base type shared by text and action entries in chat.
 */
using UnityEngine;

public abstract class ChatEntity
{
}

// Stand-in for the Unity engine's SerializeField attribute (inspector-serialized private field; metadata only).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

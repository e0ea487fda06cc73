// Stand-in for the engine's SerializeField attribute: Instantiate copies a field so marked even when it is private.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

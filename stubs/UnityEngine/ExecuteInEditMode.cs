// Stand-in for the engine's ExecuteInEditMode attribute; there is no editor here, so it changes nothing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}

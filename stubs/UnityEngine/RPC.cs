// Stand-in for the engine's legacy networking RPC attribute: marks a method NetworkView.RPC may call.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }
}

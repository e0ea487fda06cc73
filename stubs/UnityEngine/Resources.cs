// Stand-in for the engine's Resources: only the search over every object, inactive ones included.
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return EngineLoop.AllObjects(true).OfType<T>().ToArray();
        }
    }
}

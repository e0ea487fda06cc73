// Stand-in for the engine's Shader: only a name; every name is found.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}

// Stand-in for the engine's Material: a shader and a colour; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        // A copy of the source material.
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }

        // The renderer whose own copy this is, if any.
        internal Renderer instanceFor;

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;
    }
}

// Stand-in for the engine's Renderer: holds enabled state and materials; visible while enabled on an active object.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }

        // Reading gives this renderer its own copy of the shared material first, as in the engine.
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared != null && shared.instanceFor != this)
                    sharedMaterial = new Material(shared) { name = shared.name + " (Instance)", instanceFor = this };
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                if (value != null)
                    value.instanceFor = this;
            }
        }
    }
}

// Stand-in for the engine's AudioSource: holds volume and pitch; no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }
    }
}

// Stand-in for the engine's UI namespace (UnityEngine.UI): src imports it but uses none of its types, so only an
// empty Text stands here to make the namespace exist.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
    }
}
